/*
 * Runs the title screen: an icon, a shadowed game title and a start image fade in while a looping
 * background song plays. Update scans all four gamepads for Start, records that pad as
 * Game.PlayerIndex, may open the sign-in guide, and on the following update switches to
 * LevelSelect; Back before that returns to Intro. Separately, after about one second of splash
 * updates, it reads trial mode once and stores the result in Game.GameFull, which the
 * level-complete screen checks before offering a purchase.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace TriviaGame.states
{
    /// <summary>
    /// Represents a SplashState.
    /// </summary>
    public class SplashState : GameStateComponent
    {

        /// <summary>
        /// Rendering area for the icon.
        /// </summary>
        private Rectangle iconRect;
        /// <summary>
        /// Rendering area for the start image.
        /// </summary>
        private Rectangle startImgRect;
        /// <summary>
        /// Top-left corner of the title, worked out once in Initialize so the text is centred under
        /// the icon.
        /// </summary>
        private Vector2 titlePos;
   

        /// <summary>
        /// Font for titles.
        /// </summary>
        private SpriteFont titleFont;

        /// <summary>
        /// Font for the subtitle text.
        /// </summary>
        private SpriteFont subtitleFont;

        /// <summary>
        /// Subtitle Text.
        /// </summary>
        private string subtitleText;

        /// <summary>
        /// String that has the Xbox Start Button text.
        /// </summary>
        private string startButton;
        private Song bgSong;
        


        private Texture2D startImg;
        private Texture2D icon;
        private bool isTrialMode = true;

        /// <summary>
        /// Milliseconds of updates to wait before the trial check; Reset does not restore it, so
        /// the check happens once per run.
        /// </summary>
        private double checkTrialModeDelay = 1000;

        /// <summary>
        /// Alpha (opacity) value to use when rendering the Sprite.
        /// </summary>
        private float textAlpha = 0.0f;
        /// <summary>
        /// Entry flags cleared by Reset: a pad has chosen the player, that choice is waiting for
        /// the switch to LevelSelect, and the song has been started.
        /// </summary>
        private bool playerSelected = false;
        private bool loadedSignIn = false;
        private bool startedBgSong = false;

        /// <summary>
        /// Construct a new Splash State.
        /// </summary>
        /// <param name="game">Reference to the Game object for the application.</param>
        /// <param name="spriteBatch">SpriteBatch object to use for rendering.</param>
        public SplashState(TrivGame game,
            SpriteBatch spriteBatch) :
            base(game, spriteBatch)
        {
            
            // TrivGame keeps its states in its own dictionary rather than in Components, so the
            // framework never initializes them; the constructor does it here, loading every asset
            // up front.
            Initialize();
        }

        /// <summary>
        /// Perform initial Load of assets, if any.
        /// </summary>
        public override void Initialize()
        {
            this.icon = this.Game.Content.Load<Texture2D>("textures\\icon");

            this.iconRect = new Rectangle();
            this.iconRect.Width = 350;
            this.iconRect.Height = 350;
            this.iconRect.X = this.Game.Resolution.X / 2 - this.iconRect.Width / 2;
            this.iconRect.Y = 50;

            this.titleFont = Game.Content.Load<SpriteFont>("fonts\\Title");

            this.titlePos = new Vector2();
            // Centres the title horizontally and places it 50 px below the icon: the icon ends at
            // y 400, so the title starts at y 450.
            this.titlePos.X = (this.Game.Resolution.X / 2) -
                titleFont.MeasureString(
                    this.Game.GameStrings[TrivGame.GameStringKeys.GAME_TITLE]).X / 2;
            this.titlePos.Y = this.iconRect.Bottom + 50;

            this.subtitleFont = Game.Content.Load<SpriteFont>("fonts\\Subtitle");

            this.subtitleText = this.Game.GameStrings[
                TrivGame.GameStringKeys.START_SCREEN_MSG];

            this.startButton = this.Game.GameStrings[
                TrivGame.GameStringKeys.XBOX_START_BUTTON];

            // The start-screen message is a format string whose placeholder takes the start-button
            // text.
            this.subtitleText = string.Format(this.subtitleText, this.startButton);
            this.startImg = this.Game.Content.Load<Texture2D>("textures\\start");
            this.startImgRect = new Rectangle();
            this.startImgRect.Width = 250;
            this.startImgRect.Height = 100;
            this.startImgRect.X = (this.Game.Resolution.X / 2) - startImgRect.Width/2;
            // Keeps the image's bottom edge 100 px above the screen's: 768 - 100 - 100 puts its
            // top at y 568.
            this.startImgRect.Y = (this.Game.Resolution.Y-100-startImgRect.Height);

            this.bgSong = this.Game.Content.Load<Song>("sfx\\background");

            base.Initialize();
        }

        /// <summary>
        /// Allows the component to run logic such as updating the world. Heavily games may
        /// want to perform a slight amount of logic in this method but do the majority of logic
        /// asynchronously.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Update(GameTime gameTime)
        {
            // Reset clears this flag, so each entry to the splash screen restarts the song from
            // the beginning and sets it to loop.
            if (!startedBgSong)
            {
                MediaPlayer.Play(bgSong);
                MediaPlayer.IsRepeating = true;
                startedBgSong = true;
            }
            // Set on the update where Start was pressed, so the move to LevelSelect happens one
            // update later, after any sign-in guide call.
            if (this.loadedSignIn)
            {
                this.Game.GameState = TrivGame.GameStateEnum.LevelSelect;
            }
            // Fades in at 0.4 per second, so reaching full opacity takes about 2.5 seconds.
            if (this.textAlpha < 1.0f)
                this.textAlpha = this.textAlpha + (0.4f * (float)gameTime.ElapsedGameTime.TotalSeconds);

            GamePadState gpstate;
            if (!playerSelected)
            {

                // Sign in with START BUTTON
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    // Pads are scanned in order from One to Four; if several press Start on the
                    // same update, each overwrites PlayerIndex, so the highest index becomes the
                    // player.
                    gpstate = GamePad.GetState(i);
                    if (gpstate.IsConnected)
                    {
                        if (gpstate.IsButtonDown(Buttons.Start))
                        {
                            playerSelected = true;
                            this.Game.PlayerIndex = i;
                            // The sign-in guide opens only when nobody is signed in and the guide
                            // is not already showing; any exception it throws is ignored.
                            if (Gamer.SignedInGamers.Count <= 0 &&
                    !Guide.IsVisible)
                            {
                                try
                                {
                                    Guide.ShowSignIn(1, false);
                                }
                                catch { }
                            }
                            this.loadedSignIn = true;
                            this.Game.PlaySound("button-press");
                        }
                        else if (GamePad.GetState(i).Buttons.Back ==
                            ButtonState.Pressed)
                        {

                            // Back on a connected pad before a player is chosen returns to the
                            // intro state.
                            this.Game.GameState = TrivGame.GameStateEnum.Intro;
                        }
                    }
                }
            }
            else
            {
                // Once a player is chosen, Back on any pad exits the game and B returns to the
                // intro state.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.Back ==
                            ButtonState.Pressed)
                        this.Game.Exit();
                    else
                        if (GamePad.GetState(i).Buttons.B == ButtonState.Pressed)
                        {
                            this.Game.GameState = TrivGame.GameStateEnum.Intro;
                        }
                }
            }
            if (isTrialMode && checkTrialModeDelay > 0)
            {
                checkTrialModeDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                // The query runs only when the countdown first drops below zero, and GameFull is
                // set to the opposite of trial mode.
                if (checkTrialModeDelay < 0)
                {
                    isTrialMode = Guide.IsTrialMode;
                    if (isTrialMode)
                    {
                        Game.GameFull = false;
                    }
                    else
                    {
                        Game.GameFull = true;
                    }
                }
            }
            base.Update(gameTime);
            
        }

        /// <summary>
        /// Render this state.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Draw(GameTime gameTime)
        {
            
            // Every element is tinted by textAlpha so they fade in together; the title is drawn in
            // black offset by 4 px, then in white on top.
            SpriteBatch.Draw(icon, iconRect, Color.White * textAlpha );

            this.SpriteBatch.DrawString(this.titleFont,
                this.Game.GameStrings[TrivGame.GameStringKeys.GAME_TITLE],
                this.titlePos + new Vector2(4, 4),
                Color.Black * this.textAlpha);

            this.SpriteBatch.DrawString(this.titleFont,
                this.Game.GameStrings[TrivGame.GameStringKeys.GAME_TITLE],
                this.titlePos,
                Color.White * this.textAlpha);

            

            SpriteBatch.Draw(startImg, this.startImgRect,
                    Color.White * this.textAlpha);
            

            base.Draw(gameTime);
        }

        /// <summary>
        /// Called by the GameState setter on each entry; it restarts the fade, the player choice
        /// and the song, but not the trial check.
        /// </summary>
        public override void Reset()
        {
            textAlpha = 0.0f;
            this.playerSelected = false;
            this.loadedSignIn = false;
            this.startedBgSong = false;
        }
    }
}
