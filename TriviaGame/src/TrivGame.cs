using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TriviaData;
using TriviaGame.states;

namespace TriviaGame
{
    /// <summary>
    /// Primary XNA Game for the Game Manager. App can be in various states include the Intro state, Start state, Question state, etc.
    /// </summary>
    public class TrivGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Keys that can be used in the TrivGame.GameStrings dictionary to access special strings.
        /// </summary>
        public static class GameStringKeys
        {
            /// <summary>
            /// Game's Title
            /// </summary>
            public const string GAME_TITLE = "GameTitle";

            /// <summary>
            /// Message to show on Start Screen.
            /// </summary>
            public const string START_SCREEN_MSG = "StartScreenMessage";

            /// <summary>
            /// Message for the Xbox Start Button.
            /// </summary>
            public const string XBOX_START_BUTTON = "XboxStartButton";

            /// <summary>
            /// Message for the Level Select Instructions.
            /// </summary>
            public const string LEVEL_SELECT_INSTRUCTIONS = "LevelSelectInstructions";

            /// <summary>
            /// Message for the Points Caption.
            /// </summary>
            public const string POINTS_CAPTION = "PointsCaption";

            /// <summary>
            /// Message for the Level Complete Correct
            /// </summary>
            public const string LEVEL_COMPLETE_CORRECT = "LevelCompleteCorrectPercent";

            /// <summary>
            /// Message for the Level Complete Return Instructions
            /// </summary>
            public const string LEVEL_COMPLETE_RETURN = "LevelCompleteReturnInstructions";
        }

        /// <summary>
        /// Delegate method signature for the  AfterSpritebatchEnd handler.
        /// </summary>
        /// <param name="gameTime">GameTime for this update.</param>
        public delegate void AfterSpritebatchEndHandler(GameTime gameTime);

        /// <summary>
        /// Raised after the main SpriteBatch ends, for drawing outside it. Draw raises it without a
        /// null check, so at least one handler must be attached before the first frame.
        /// </summary>
        public event AfterSpritebatchEndHandler AfterSpritebatchEnd;

        /// <summary>
        /// Graphics device manager for the game.
        /// </summary>
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// SpriteBatch shared by the game states.
        /// </summary>
        public SpriteBatch spriteBatch;
        private AudioEngine audioEngine;
        private SoundBank soundBank;
        private WaveBank waveBank;
        /// <summary>
        /// Starts false, so content stays in trial behaviour until SplashState confirms a full
        /// licence.
        /// </summary>
        private bool gameFull= false;
        private PlayerIndex playerIndex;

        public bool GameFull
        {
            get { return gameFull; }
            set { gameFull = value; }
        }

        /// <summary>
        /// Index of the pad that pressed Start on the splash screen; states read input only from
        /// it.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get
            {
                return this.playerIndex;
            }
            set
            {
                this.playerIndex = value;
            }
        }

        /// <summary>
        /// Current level of questions.
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                return this.currentLevel;
            }
            set
            {
                // Clamps into 0..Count-1. With no levels loaded this becomes -1, and any indexing
                // with it fails.
                if (value < 0)
                    value = 0;
                if (value >= this.GameLevelData.Count)
                    value = this.GameLevelData.Count - 1;

                this.currentLevel = value;
            }
        }
        private int currentLevel;

        /// <summary>
        /// Percent of last level that was correct.
        /// </summary>
        public float LastScore
        {
            get { return lastScore; }
            set { lastScore = value; }
        }
        private float lastScore;

        /// <summary>
        /// Dictionary for game strings.
        /// </summary>
        public Dictionary<string, string> GameStrings
        {
            get { return gameStrings; }
            private set { gameStrings = value; }
        }
        private Dictionary<string, string> gameStrings;

        /// <summary>
        /// List of Game TriviaLevelData.
        /// </summary>
        public List<TriviaLevelData> GameLevelData
        {
            get { return gameLevelData; }
            private set { gameLevelData = value; }
        }
        private List<TriviaLevelData> gameLevelData;

        /// <summary>
        /// Represents the possible post-XNA Inits game states.
        /// </summary>
        public enum GameStateEnum
        {
            Intro,
            Splash,
            LevelSelect,
            Questions,
            Complete,
        }

        /// <summary>
        /// Collection of Game State Components for this application.
        /// </summary>
        private Dictionary<GameStateEnum, GameStateComponent> gameStates;

        /// <summary>
        /// Gets/sets the current State for the game.
        /// </summary>
        public GameStateEnum GameState
        {
            get
            {
                return this.gameState;
            }
            set
            {
                // Reset runs before the state is switched, so the new state is prepared before its
                // first Update or Draw.
                if (this.gameStates.ContainsKey(value))
                {
                    this.gameStates[value].Reset();
                    this.gameState = value;
                }
                else
                    throw new System.InvalidOperationException("No game state component found for that value.");
            }
        }
        /// <summary>
        /// Defaults to Intro, the first enum value, which therefore must be registered before the
        /// first Update.
        /// </summary>
        private GameStateEnum gameState;

        /// <summary>
        /// Constructs a new Game object.
        /// </summary>
        public TrivGame()
        { 
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            this.graphics.IsFullScreen = false;
            this.graphics.PreferredBackBufferWidth = 1024;
            this.graphics.PreferredBackBufferHeight = 768;
            // The back buffer is fixed at 1024x768; all state layouts use Resolution, taken from
            // these preferred values.
            this.graphics.ApplyChanges();

        }

        /// <summary>
        /// Resolution of the game, based on Preferred Back Buffer width/height.
        /// </summary>
        public Point Resolution
        {
            get
            {
                return new Point(this.graphics.PreferredBackBufferWidth,
                    this.graphics.PreferredBackBufferHeight);
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before 
        /// starting to run. This is where it can query for any required 
        /// services and load any non-graphic related content.  Calling 
        /// base.Initialize will enumerate through any components and 
        /// initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Initialize game state components.
            this.gameStates = new Dictionary<GameStateEnum, GameStateComponent>();
            // Gamer Services must be registered before use; Guide and Gamer calls in the states
            // rely on it.
            this.Components.Add(new GamerServicesComponent(this));
            // Chain to base.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load all of 
        /// your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Load game strings out of an XML file.
            this.GameStrings = Content.Load<Dictionary<string, string>>(
                "data\\GameStrings");

            // Must run before the states are built, because their constructors read GameStrings
            // and level data.
            this.GameLevelData = LoadLevels();
            
            // Initialize game state components.
            this.gameStates.Add(GameStateEnum.Intro, new states.IntroState(this, spriteBatch)); 
            this.gameStates.Add(GameStateEnum.Splash, new states.SplashState(this, spriteBatch));
            this.gameStates.Add(GameStateEnum.LevelSelect, new states.LevelSelectState(this, spriteBatch));
            this.gameStates.Add(GameStateEnum.Questions, new states.QuestionsState(this, spriteBatch));
            this.gameStates.Add(GameStateEnum.Complete, new states.LevelCompleteState(this, spriteBatch));
            

            // The XACT files are read from the build output paths directly, not through the
            // content manager, so they need the "Content" prefix.
            audioEngine = new AudioEngine("Content\\sfx\\sound.xgs");
            soundBank = new SoundBank(audioEngine, "Content\\sfx\\SoundBank.xsb");
            waveBank = new WaveBank(audioEngine, "Content\\sfx\\WaveBank.xwb");
        }

        /// <summary>
        /// Load Levels.
        /// </summary>
        /// <returns>List of TriviaLevelData that contains the Levels.</returns>
        private List<TriviaLevelData> LoadLevels()
        {
            List<TriviaLevelData> levels = new List<TriviaLevelData>();

            DirectoryInfo di = new DirectoryInfo(
                Path.Combine(this.Content.RootDirectory, "data", "levels"));

            if (!di.Exists)
                throw new DirectoryNotFoundException();

            // Every file in the folder counts as a level, in file-name order, and that order fixes
            // the level numbering. The name up to the first dot is the asset name, so "a.b.xnb"
            // loads "a".
            FileInfo[] files = di.GetFiles();
            Array.Sort(files, (a, b) => string.CompareOrdinal(a.Name, b.Name));

            foreach (FileInfo fi in files)
            {
                levels.Add(this.Content.Load<TriviaLevelData>
                    ("data\\levels\\" + fi.Name.Split('.')[0]));
            }

            return levels;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Each call makes a new cue and starts it; the caller keeps it to stop it later.
        /// </summary>
        public Cue PlaySound(string title)
        {
            Cue cue = soundBank.GetCue(title);
            cue.Play();
            return cue;
        }

        public void StopSound(Cue c)
        {
            c.Stop(AudioStopOptions.AsAuthored);

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Chain to the currently-active game state.
            this.gameStates[this.gameState].Update(gameTime);

            // The audio engine processes its cues' state, stops and cleanup once a frame.
            audioEngine.Update();

            base.Update(gameTime);
            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // A single Begin/End pair covers the background and the active state's drawing.
            spriteBatch.Begin();

            spriteBatch.Draw(Content.Load<Texture2D>("textures\\background"),
                new Rectangle(0, 0, graphics.PreferredBackBufferWidth,
                graphics.PreferredBackBufferHeight),

                Color.White);

            this.gameStates[this.gameState].Draw(gameTime);

            spriteBatch.End();

            this.AfterSpritebatchEnd(gameTime);
            
            base.Draw(gameTime);
        }
    }
}
