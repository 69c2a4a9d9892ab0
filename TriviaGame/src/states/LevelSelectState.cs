/*
 * Runs the level-select screen: a scrolling row of up to three level cards is polled from up to
 * four gamepads, and a highlighted card can be started when the game is full or the level is a
 * trial level. Update reads input every 200 ms, moves the current level, slides the visible window
 * and drives the timed trial dialog and its LED animation. Draw renders the screen from that
 * shared state. CanGameRun and CheckFullGame may promote the game to full as a side effect, and
 * Reset rearms the screen before it is shown again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using TriviaData;

namespace TriviaGame.states
{
    /// <summary>
    /// Each frame Update polls input and advances timers, then Draw reads the resulting fields.
    /// Nothing else synchronises the two, so any new state must be set in Update and only read in
    /// Draw.
    /// </summary>
    public class LevelSelectState : GameStateComponent
    {
        /// <summary>
        /// Upper bound on cards shown at once; maxCount is the smaller of this and the number of
        /// levels.
        /// </summary>
        private const Int32 MAX_BUTTONS = 3;
        /// <summary>
        /// Width in pixels of each level card; Draw uses it both to size cards and to compute the
        /// gaps between them.
        /// </summary>
        private const Int32 MAX_BUTTON_SIZE = 300;

        private string instructions;
        private Vector2 instrucPos;
        /// <summary>
        /// Left edge that centres the "requires the full version" line, measured with the large
        /// font like the normal instructions.
        /// </summary>
        private Vector2 instrucPosB;
        private SpriteFont instrucFont;
        private SpriteFont instrucFontSmall;
        /// <summary>
        /// Dialog line positions: A and C are the two alternative first lines, and B is the sign-in
        /// line. Each X is centred on the screen in the constructor.
        /// </summary>
        private Vector2 dialogPosA;
        private Vector2 dialogPosB;
        private Vector2 dialogPosC;
        private Vector2 ledPosition;

        /// <summary>
        /// Fade-in factor multiplied into every colour; it starts at 0 and rises in Update.
        /// </summary>
        private float textAlpha = 0;

        private int _currentLevel;
        /// <summary>
        /// Index of the highlighted level, clamped to 0..Count-1. The click sound plays only when
        /// the clamped value differs from the old one, so pressing left at level 0 or right at the
        /// last level is silent. Any exception from the sound call is swallowed.
        /// </summary>
        private int currentLevel
        {
            get { return _currentLevel; }
            set
            {
                if (value < 0) value = 0;
                if (value >= Game.GameLevelData.Count) value = Game.GameLevelData.Count - 1;
                if (value != _currentLevel)
                {
                    _currentLevel = value;
                    try { Game.PlaySound("button-press"); }
                    catch { }
                }
            }
        }
        private int _offset;
        /// <summary>
        /// Index of the first visible card, clamped to the same range as currentLevel but without a
        /// sound. Update keeps it trailing currentLevel so the highlighted card stays in view.
        /// </summary>
        private int Offset
        {
            get { return _offset; }
            set
            {
                if (value < 0) value = 0;
                if (value >= Game.GameLevelData.Count) value = Game.GameLevelData.Count - 1;
                _offset = value;
            }
        }

        /// <summary>
        /// Number of card slots drawn. For example, with 10 levels it is 3, and with 2 levels it is
        /// 2.
        /// </summary>
        Int32 maxCount = 0;

        bool dialogOnScreen = false;

        Texture2D[] ledTextures = new Texture2D[4];
        /// <summary>
        /// Which of the four controller LEDs is lit in the dialog animation; the index matches the
        /// pad index.
        /// </summary>
        bool[] showLeds = new bool[4] { false, false, false, false };
        bool stopSearch = false;

        /// <summary>
        /// Pad index whose LED stays lit once the LED search animation stops.
        /// </summary>
        Int32 signedOffIndex = 0;
        /// <summary>
        /// Chooses the dialog text. When true, a line about the expired trial or the unavailable
        /// level is shown above the sign-in line; when false, only the sign-in line is shown, moved
        /// up.
        /// </summary>
        bool trialExpired = false;
        /// <summary>
        /// Zero-based level indices playable in the trial. Index 0 shows the texture "level1".
        /// </summary>
        Int32[] trialLevels = new Int32[] { 0, 1, 3, 6, 9 };

        private float dialogOnScreenTimer = 0.0f;
        /// <summary>
        /// Dialog lifetime in seconds, measured by dialogOnScreenTimer.
        /// </summary>
        private float dialogOnScreenTime = 4.0f;

        private float ledTimer = 0.0f;
        /// <summary>
        /// Seconds between steps of the LED search animation.
        /// </summary>
        private float ledTime = 0.2f;
        private Int32 ledIndex = 0;

        private float stopSearchTimer = 0.0f;
        /// <summary>
        /// Seconds the LED search runs before it settles on signedOffIndex.
        /// </summary>
        private float stopSearchTime = 2.0f;

        /// <summary>
        /// When true, the next Update runs CheckFullGame once. Reset sets it again.
        /// </summary>
        private bool checkFullGame = true;

        /// <summary>
        /// Per-player "button already held" flags, indexed by pad 0..3. An action fires only on a
        /// press whose flag is false, and the flag is cleared only when none of A, B or Y is held.
        /// </summary>
        private bool[] aDown = new bool[4];
        private bool[] bDown = new bool[4];
        private bool[] yDown = new bool[4];
        /// <summary>
        /// Total game milliseconds at the last input poll; used to throttle polling to one pass per
        /// 200 ms.
        /// </summary>
        private double lastInput = 0;

        public LevelSelectState(TrivGame game, SpriteBatch spriteBatch) : base(game, spriteBatch)
        {
            instructions = Game.GameStrings[TrivGame.GameStringKeys.LEVEL_SELECT_INSTRUCTIONS];
            instrucFont = Game.Content.Load<SpriteFont>(@"fonts\Subtitle");
            instrucFontSmall = Game.Content.Load<SpriteFont>(@"fonts\SubtitleSmall");
            instrucPos = new Vector2();
            // Centred horizontally as half the screen width minus half the measured string width;
            // Y is fixed at 65 px.
            instrucPos.X = (Game.Resolution.X / 2) - (instrucFont.MeasureString(instructions).X / 2);
            instrucPos.Y = 65;
            instrucPosB = new Vector2();
            instrucPosB.X = (Game.Resolution.X / 2) - (instrucFont.MeasureString("This level requires the full version of the game.").X / 2);
            instrucPosB.Y = 65;
            // Ternary minimum of MAX_BUTTONS and the level count.
            maxCount = game.GameLevelData.Count > MAX_BUTTONS ? MAX_BUTTONS : game.GameLevelData.Count;

            // Starts every flag as held so a button still down from the previous screen does
            // nothing until it is released.
            for (int i = 0; i < 4; i++)
                aDown[i] = bDown[i] = yDown[i] = true;

            dialogPosA = new Vector2(100, 55);
            dialogPosC = new Vector2(100, 55);
            dialogPosB = new Vector2(100, 100);
            dialogPosA.X = (Game.Resolution.X / 2) - (instrucFontSmall.MeasureString("Your trial period has expired.").X / 2);
            dialogPosC.X = (Game.Resolution.X / 2) - (instrucFontSmall.MeasureString("This level is not available.").X / 2);
            dialogPosB.X = (Game.Resolution.X / 2) - (instrucFontSmall.MeasureString("For the full version of the game, please sign in to Xbox LIVE.").X / 2);
            // Places the LED graphic 135 px from the right edge and 10 px above dialog line A,
            // which puts it at Y 45.
            ledPosition = new Vector2(Game.Resolution.X - 135, dialogPosA.Y - 10);

            trialLevels = new Int32[] { 0, 1, 3, 6, 9 };
            CheckFullGame();
  
        }

        /// <summary>
        /// Marks the game as full when it is not in trial mode. The loop runs once per signed-in
        /// gamer, and each pass tests the same global trial flag. With nobody signed in, GameFull
        /// therefore stays false even outside trial mode.
        /// </summary>
        private void CheckFullGame()
        {
            if (!Game.GameFull)
            {
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (!Guide.IsTrialMode)
                        Game.GameFull = true;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (checkFullGame)
            {
                CheckFullGame();
                checkFullGame = false;
            }

            // Fades in at 0.4 per second, so full opacity takes about 2.5 s. The last step can
            // overshoot 1 slightly.
            if(textAlpha < 1.0f)
                textAlpha += 0.4f * (float)(gameTime.ElapsedGameTime.TotalSeconds);

            double ms = gameTime.TotalGameTime.TotalMilliseconds;
            // Input is read at most every 200 ms. Holding the D-pad or stick therefore steps one
            // level per 200 ms per pad, and the held-button flags also update only at that rate.
            if(ms - lastInput >= 200)
            {
                // Polls pads One to Four, whose indices 0..3 match the flag arrays and showLeds.
                for(int i=0; i<=(int)PlayerIndex.Three; i++)
                {
                    PlayerIndex playerIndex = (PlayerIndex)i;
                    GamePadState gamePadState = GamePad.GetState(playerIndex);
                    if (gamePadState.IsConnected)
                    {
                        // Any negative stick X counts as left, with no dead zone. Moving also
                        // closes the dialog and rechecks the full-game state.
                        if (gamePadState.DPad.Left == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X < 0)
                        {
                            currentLevel--;
                            this.dialogOnScreen = false;
                            CheckFullGame();
                        }
                        if (gamePadState.DPad.Right == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X > 0)
                        {
                            currentLevel++;
                            this.dialogOnScreen = false;
                            // Same promotion as CheckFullGame, written inline.
                            if(!Game.GameFull)
                            {
                                for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
                                    if (!Guide.IsTrialMode)
                                        Game.GameFull = true;
                            }
                        }

                        // B takes priority over A and Y in the else-if chain. It returns to the
                        // splash screen, or only closes the dialog if one is up. It also clears
                        // this pad's A and Y flags.
                        if(gamePadState.IsButtonDown(Buttons.B))
                        {
                            if(!bDown[(Int32)playerIndex])
                            {
                                if(!dialogOnScreen)
                                {
                                    Game.GameState = TrivGame.GameStateEnum.Splash;
                                    aDown[(Int32)playerIndex] = yDown[(Int32)playerIndex] = false;
                                }
                                else
                                {
                                    dialogOnScreen = false;
                                    aDown[(Int32)playerIndex] = yDown[(Int32)playerIndex] = false;
                                }
                                
                            }
                            bDown[(Int32)playerIndex] = true;
                        }
                        else if (gamePadState.IsButtonDown(Buttons.A))
                        {
                            // CanGameRun may itself set GameFull, so a level that was locked can
                            // start on this press.
                            if(CanGameRun())
                            {
                                if(!aDown[(Int32)playerIndex])
                                {
                                    // Records which pad chose the level before switching state.
                                    Game.PlayerIndex = playerIndex;
                                    SelectLevel();
                                    bDown[(Int32)playerIndex] = yDown[(Int32)playerIndex] = false;
                                }
                                aDown[(Int32)playerIndex] = true;
                            }
                            else
                            {
                                // The level is locked. In trial mode, with the guide hidden and no
                                // dialog up, the matching signed-in gamer either gets the
                                // marketplace, when purchase is allowed, or the trial-expired
                                // dialog. If the pad has no signed-in gamer, the dialog opens with
                                // trialExpired left as it was. In every other case, pressing A
                                // only closes an open dialog.
                                if(!aDown[(Int32)playerIndex])
                                {
                                    bDown[(Int32)playerIndex] = yDown[(Int32)playerIndex] = false;
                                    bool foundGamer = false;
                                    if (Guide.IsTrialMode && Guide.IsVisible == false && dialogOnScreen == false)
                                    {
                                        for (int g = 0; g < Gamer.SignedInGamers.Count; g++)
                                        {
                                            if (Gamer.SignedInGamers[g].PlayerIndex == playerIndex)
                                            {
                                                if (Gamer.SignedInGamers[g].Privileges.AllowPurchaseContent && Guide.IsVisible == false)
                                                {
                                                    foundGamer = true;
                                                    try { Guide.ShowMarketplace(Gamer.SignedInGamers[g].PlayerIndex); }
                                                    catch { };
                                                    break;
                                                }
                                                else
                                                {
                                                    foundGamer = true;
                                                    signedOffIndex = (Int32)playerIndex;
                                                    trialExpired = true;
                                                    LaunchOnScreenMessage();
                                                }
                                            }
                                        }
                                        if (!foundGamer)
                                        {
                                            signedOffIndex = (Int32)playerIndex;
                                            LaunchOnScreenMessage();
                                        }
                                    }
                                    else
                                    {
                                        if (dialogOnScreen == true)
                                            dialogOnScreen = false;
                                    }
                                }
                                // Set even when the dialog was opened, so holding A does not
                                // reopen it on the next poll.
                                aDown[(Int32)playerIndex] = true;
                            }
                            
                        }
                        else if (Game.GameFull == false && gamePadState.IsButtonDown(Buttons.Y))
                        {
                            if(!yDown[(Int32)playerIndex])
                            {
                                aDown[(Int32)playerIndex] = bDown[(Int32)playerIndex] = false;
                                bool foundGamer = false;
                                if (Guide.IsTrialMode && Guide.IsVisible == false && dialogOnScreen == false)
                                {
                                    for (int g = 0; g < Gamer.SignedInGamers.Count; g++)
                                    {
                                        if (Gamer.SignedInGamers[g].PlayerIndex == playerIndex)
                                        {
                                            if (Gamer.SignedInGamers[g].Privileges.AllowPurchaseContent && Guide.IsVisible == false)
                                            {
                                                foundGamer = true;
                                                try { Guide.ShowMarketplace(Gamer.SignedInGamers[g].PlayerIndex); }
                                                catch { };
                                                break;
                                            }
                                            else
                                            {
                                                foundGamer = true;
                                                signedOffIndex = (Int32)playerIndex;
                                                trialExpired = false;
                                                LaunchOnScreenMessage();
                                            }
                                        }
                                    }
                                    if (!foundGamer)
                                    {
                                        signedOffIndex = (Int32)playerIndex;
                                        LaunchOnScreenMessage();
                                    }
                                }
                                else
                                {
                                    if (dialogOnScreen == true)
                                        dialogOnScreen = false;
                                }
                            }
                            yDown[(Int32)playerIndex] = true;
                        }
                        else
                        {
                            // No action button is held on this pad, so all of its press flags are
                            // rearmed.
                            aDown[(Int32)playerIndex] = bDown[(Int32)playerIndex] = yDown[(Int32)playerIndex] = false;
                        }
                    }
                }
                lastInput = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // Slides the window one card per frame until currentLevel is inside it. For example,
            // with maxCount 3 and Offset 0, moving to level 3 gives 3 >= 0 + 3, so Offset becomes
            // 1 and cards 1..3 are shown.
            if (currentLevel >= Offset + maxCount)
                Offset++;
            else if (currentLevel < Offset)
                Offset--;

            if (dialogOnScreen)
            {
                // The dialog closes on its own after dialogOnScreenTime (4 s).
                dialogOnScreenTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (dialogOnScreenTimer > dialogOnScreenTime)
                {
                    dialogOnScreen = false;
                    dialogOnScreenTimer = 0.0f;
                }

                // After 2 s the LED search stops and only the LED of signedOffIndex stays lit. The
                // timer then restarts, so at 4 s the same LED is set again.
                stopSearchTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (stopSearchTimer > stopSearchTime)
                {
                    stopSearch = true;
                    for (int i = 0; i < showLeds.Length; i++)
                    {
                        showLeds[i] = false;
                    }
                    showLeds[signedOffIndex] = true;
                    stopSearchTimer = 0.0f;
                }
                if (!stopSearch)
                {
                    // Every 0.2 s the lit LED moves to the next of the four, wrapping from 3 to 0.
                    ledTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (ledTimer > ledTime)
                    {
                        ledIndex = ledIndex + 1;
                        if (ledIndex > 3)
                            ledIndex = 0;
                        for (int i = 0; i < showLeds.Length; i++)
                        {
                            showLeds[i] = false;
                        }
                        showLeds[ledIndex] = true;
                        ledTimer = 0.0f;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Opens the dialog and restarts both timers and the LED search. showLeds keeps its last
        /// pattern until the first animation step.
        /// </summary>
        private void LaunchOnScreenMessage()
        {
            dialogOnScreen = true;
            stopSearch = false;
            dialogOnScreenTimer = 0.0f;
            stopSearchTimer = 0.0f;
        }

        /// <summary>
        /// True when the current level index is in trialLevels. Finding a match does not stop the
        /// scan, but the result is the same.
        /// </summary>
        private bool CheckTrialLevel()
        {
            bool levelFound = false;
            for (int i = 0; i < trialLevels.Length; i++)
            {
                if (currentLevel == trialLevels[i])
                {
                    levelFound = true;
                }
            }
            return levelFound;
        }

        /// <summary>
        /// Returns true when the game is full or the current level is a trial level. Otherwise it
        /// falls back to a per-signed-in-gamer check of the global trial flag; outside trial mode
        /// that check both returns true and sets GameFull, so later checks skip straight to true.
        /// </summary>
        private bool CanGameRun()
        {
            bool returnState = false;
            if (Game.GameFull == true)
                returnState = true;
            else
            {
                if (CheckTrialLevel() == true)
                    returnState = true;
                else
                {
                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                    {
                        if (Guide.IsTrialMode == false)
                        {
                            returnState = true;
                            Game.GameFull = true;
                        }
                    }
                }
            }
            return returnState;
        }

        /// <summary>
        /// Hands the chosen index to the game and switches to the question state. Music is stopped
        /// before the click so the sound plays on its own.
        /// </summary>
        private void SelectLevel()
        {
            Game.CurrentLevel = currentLevel;
            Game.GameState = TrivGame.GameStateEnum.Questions;
            MediaPlayer.Stop();
            Game.PlaySound("button-press");
        }

        public override void Draw(GameTime gameTime)
        {
            Int32 buttonHeight = 400;
            // Equal gaps between and around the cards. For example, at 1280 px wide with 3 cards,
            // (1280 - 900) / 4 = 95, so cards start at X 95, 490 and 885.
            Int32 spacing = (Game.Resolution.X - (MAX_BUTTON_SIZE * maxCount)) / (maxCount + 1);

            // ContentManager caches assets by name, so loading by path every frame returns the
            // already loaded texture.
            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\levels_title_bg"), new Rectangle(25, 25, Game.Resolution.X - 50, 150), Color.White * textAlpha);
            char[] letters = "ABCD".ToCharArray();
            if (!dialogOnScreen)
            {
                // With no dialog up, the header shows either the instructions or the full-version
                // notice, depending on whether the current level can be played. Every text is
                // drawn twice: a black copy offset by 4 px as a shadow, then the coloured text.
                if (Game.GameFull == true || (Game.GameFull == false && CheckTrialLevel()))
                {
                    SpriteBatch.DrawString(instrucFont,
                        instructions,
                        new Vector2(instrucPos.X + 4, instrucPos.Y + 4),
                        Color.Black * textAlpha);
                    SpriteBatch.DrawString(instrucFont,
                        instructions,
                        instrucPos,
                        Color.White * textAlpha);
                }
                else if (Game.GameFull == false && CheckTrialLevel() == false)
                {
                    SpriteBatch.DrawString(instrucFont,
                        "This level requires the full version of the game.",
                        new Vector2(instrucPosB.X + 4, instrucPosB.Y + 4),
                        Color.Black * textAlpha);
                    SpriteBatch.DrawString(instrucFont,
                        "This level requires the full version of the game.",
                        instrucPosB,
                        Color.White * textAlpha);
                }
            }
            else if (dialogOnScreen)
            {
                // Dialog mode draws the controller LED graphic instead of the instructions.
                SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\buttonshadow"), new Vector2(ledPosition.X + 4, ledPosition.Y + 4), Color.Black * textAlpha);
                for (int i = 0; i < letters.Length; i++)
                {
                    if (showLeds[i] == true)
                    {
                        // Draw order sets which layer ends on top: green while searching and
                        // yellow once stopped, because the later draw covers the earlier one.
                        if (stopSearch == false)
                        {
                            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\ledyellow_" + letters[i].ToString().ToUpper()), ledPosition, Color.White * textAlpha);
                            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\ledgreen_" + letters[i].ToString().ToUpper()), ledPosition, Color.White * textAlpha);
                        }
                        else
                        {
                            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\ledgreen_" + letters[i].ToString().ToUpper()), ledPosition, Color.White * textAlpha);
                            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\ledyellow_" + letters[i].ToString().ToUpper()), ledPosition, Color.White * textAlpha);
                        }
                    }
                }
                // The button overlay turns green once the search has settled on a pad.
                if (stopSearch == true)
                    SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\buttongreen"), ledPosition, Color.White * textAlpha);
                else
                    SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\guide\buttonwhite"), ledPosition, Color.White * textAlpha);

                // When the trial has expired, the first line depends on the current level: the
                // trial-expired text for a trial level, otherwise the "not available" text.
                if (trialExpired == true)
                {
                    if (CheckTrialLevel() == true)
                    {
                        SpriteBatch.DrawString(instrucFontSmall, "Your trial period has expired.", new Vector2(dialogPosA.X + 4, dialogPosA.Y + 4), Color.Black * textAlpha);
                        SpriteBatch.DrawString(instrucFontSmall, "Your trial period has expired.", dialogPosA, Color.White * textAlpha);
                    }
                    else
                    {
                        SpriteBatch.DrawString(instrucFontSmall, "This level is not available.", new Vector2(dialogPosC.X + 4, dialogPosC.Y + 4), Color.Black * textAlpha);
                        SpriteBatch.DrawString(instrucFontSmall, "This level is not available.", dialogPosC, Color.White * textAlpha);
                    }
                    SpriteBatch.DrawString(instrucFontSmall, "For the full version of the game, please sign in to Xbox LIVE.", new Vector2(dialogPosB.X + 4, dialogPosB.Y + 4), Color.Black * textAlpha);
                    SpriteBatch.DrawString(instrucFontSmall, "For the full version of the game, please sign in to Xbox LIVE.", dialogPosB, Color.White * textAlpha);
                }
                else
                {
                    // Without the first line, the sign-in line moves up 25 px.
                    SpriteBatch.DrawString(instrucFontSmall, "For the full version of the game, please sign in to Xbox LIVE.", new Vector2(dialogPosB.X + 4, dialogPosB.Y + 4 - 25), Color.Black * textAlpha);
                    SpriteBatch.DrawString(instrucFontSmall, "For the full version of the game, please sign in to Xbox LIVE.", new Vector2(dialogPosB.X, dialogPosB.Y - 25), Color.White * textAlpha);
                }
            }

            // The background starts at Y 200 and is 250 px shorter than the screen. It is pulled
            // in 15 px on the right when the window reaches the last level and starts 15 px from
            // the left when Offset is 0. If every level fits, both apply and the width is
            // Resolution.X - 30.
            Rectangle bgrect = new Rectangle(0, 200, Offset + maxCount >= Game.GameLevelData.Count ? Game.Resolution.X - 15 : Game.Resolution.X, Game.Resolution.Y - 250);
            Int32 startNum = Offset == 0 ? 15 : 0;
            if (startNum > 0)
                bgrect.Width -= startNum;
            SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\levels_background"), 
                new Rectangle(startNum, 200, bgrect.Width, bgrect.Height), 
                Color.White * textAlpha);

            // The "Buy Game" prompt for the Y button appears only while the game is not full.
            if (Game.GameFull == false)
            {
                SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\buttons\buttonOn_Y"), new Rectangle(Game.Resolution.X / 2 - 100 + 4, 204, 44, 44), Color.Black * textAlpha);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\buttons\buttonOn_Y"), new Rectangle(Game.Resolution.X / 2 - 100, 200, 44, 44), Color.White * textAlpha);
                SpriteBatch.DrawString(instrucFontSmall, "Buy Game", new Vector2(Game.Resolution.X / 2 - 50 + 4, 214), Color.Black * textAlpha);
                SpriteBatch.DrawString(instrucFontSmall, "Buy Game", new Vector2(Game.Resolution.X / 2 - 50, 210), Color.White * textAlpha);
            }

            Int32 j = 0;
            // Draws the visible window of levels; j is the slot position from 0 to maxCount - 1,
            // independent of the level index i.
            for (int i = Offset; i < Offset + maxCount && i < Game.GameLevelData.Count; i++)
            {
                // The highlighted card is fully opaque with lime text; the others are drawn at 25%
                // opacity with white text.
                float op = i == currentLevel ? 1.0f : 0.25f;
                Color txtColor = i == currentLevel ? Color.Lime : Color.White;
                Rectangle rect = new Rectangle(spacing + (MAX_BUTTON_SIZE + spacing) * j, 225, MAX_BUTTON_SIZE, buttonHeight);
                // Level textures are numbered from 1, so index i loads "level" + (i + 1). The mask
                // is drawn over the image.
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\level_images\\level" + (i+1)), rect, Color.White * textAlpha * op);
                SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\level_images\\mask"), rect, Color.White * textAlpha * op);
                if (Game.GameFull == false)
                {
                    // The lock overlay uses the same indices as trialLevels, written out here.
                    if (!((i == 0) || (i == 1) || (i == 3) || (i == 6) || (i == 9)))
                    {
                        SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\level_images\\lock"), rect, Color.White * textAlpha * op);
                    }
                }

                string title = Game.GameLevelData[i].Title;
                Vector2 pos = new Vector2();
                // The title is centred under the card at its bottom edge (225 + 400 = 625), and
                // the subtitle sits 35 px lower.
                pos.X = rect.X + rect.Width / 2 - instrucFont.MeasureString(title).X / 2;
                pos.Y = rect.Bottom;
                SpriteBatch.DrawString(instrucFont, title, pos + new Vector2(4, 4), Color.Black * textAlpha);
                SpriteBatch.DrawString(instrucFont, title, pos, txtColor * textAlpha);
                
                string subTitle = Game.GameLevelData[i].SubTitle;
                Vector2 pos1 = new Vector2();
                pos1.X = rect.X + rect.Width / 2 - instrucFontSmall.MeasureString(subTitle).X / 2;
                pos1.Y = rect.Bottom + 35;
                SpriteBatch.DrawString(instrucFontSmall, subTitle, pos1 + new Vector2(4, 4), Color.Black * textAlpha);
                SpriteBatch.DrawString(instrucFontSmall, subTitle, pos1, txtColor * textAlpha);
                j++;
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Prepares the screen to be shown again: restarts the fade, lets input be read at once,
        /// marks every button as held until released, closes the dialog and schedules
        /// CheckFullGame. currentLevel and Offset are kept, so the last selection is still
        /// highlighted.
        /// </summary>
        public override void Reset()
        {
            textAlpha = 0;
            lastInput = 0;
            for (int i = 0; i < 4; i++)
                aDown[i] = bDown[i] = yDown[i] = true;
            dialogOnScreen = false;
            trialExpired = false;
            checkFullGame = true;
        }
    }
}
