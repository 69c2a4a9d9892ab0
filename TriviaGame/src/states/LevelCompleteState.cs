/*
 * Shows the end-of-level screen: the level's image and mask, the percent correct taken from
 * Game.LastScore, the level's titles and the retry and level-list prompts, all fading in together
 * through textAlpha. TrivGame's GameState setter calls Reset on entry, which zeroes the fade,
 * starts the victory cue and may rearm the purchase offer. Update then watches the chosen player's
 * gamepad: A stops the cue and returns to Questions, while B stops it, may open the marketplace
 * through DisplayBuy, and goes to LevelSelect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace TriviaGame.states
{
    /// <summary>
    /// State for displaying a message when a player has completed a level.
    /// </summary>
    public class LevelCompleteState : GameStateComponent
    {
        /// <summary>
        /// Held-button flags for edge detection: a press acts only if the button was up on an
        /// earlier frame. Starting true, and set true again by Reset, makes a button already held
        /// on arrival wait for a release.
        /// </summary>
        private bool aDown = true;
        private bool bDown = true;

        /// <summary>
        /// Rendering area for the icon.
        /// </summary>
        private Rectangle iconRect;

        private Random random;

        /// <summary>
        /// Font for the fancy subtitle text.
        /// </summary>
        private SpriteFont subtitleFont;
        private SpriteFont subtitleSmallFont;

        /// <summary>
        /// Text for percentage correct text.
        /// </summary>
        private string percentCorrect;

        /// <summary>
        /// Alpha (opacity) value to use when rendering the Sprite.
        /// </summary>
        private float textAlpha;

        /// <summary>
        /// Started by Reset and stopped on either exit, so the music does not carry into the next
        /// screen.
        /// </summary>
        private Cue gameWonMusic;

        /// <summary>
        /// Gate that lets DisplayBuy try the marketplace at most once per arming; it starts true,
        /// so the first completion can offer it.
        /// </summary>
        private bool buyMessage = true;

        /// <summary>
        /// Construct a new LevelCompleteState.
        /// </summary>
        /// <param name="game">Reference to the Game object for the application.</param>
        /// <param name="spriteBatch">SpriteBatch object to use for rendering.</param>
        public LevelCompleteState(TrivGame game,
            SpriteBatch spriteBatch) :
            base(game, spriteBatch)
        {
            random = new Random();

            this.iconRect = new Rectangle();
            this.iconRect.Width = 350;
            this.iconRect.Height = 500;
            this.iconRect.X = this.Game.Resolution.X / 2 - this.iconRect.Width / 2;
            this.iconRect.Y = 30;

            this.subtitleFont = Game.Content.Load<SpriteFont>("fonts\\Subtitle");

            this.subtitleSmallFont = Game.Content.Load<SpriteFont>("fonts\\SubtitleSmall");
        }

        /// <summary>
        /// Allows the component to run logic such as updating the world. Heavily games may
        /// want to perform a slight amount of logic in this method but do the majority of logic
        /// asynchronously.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Update(GameTime gameTime)
        {
            // Fades in at 0.6 per second, so full opacity comes after about 1.7 seconds; for
            // example, a 0.5 s frame adds 0.3.
            if (this.textAlpha < 1.0f)
                this.textAlpha = this.textAlpha + (0.6f * (float)gameTime.ElapsedGameTime.TotalSeconds);
            // Reads only the pad of the player picked on the splash screen; while that pad is
            // disconnected, no input is handled.
            GamePadState g = GamePad.GetState(Game.PlayerIndex);
            if (g.IsConnected)
            {
                // B is checked first, so holding A and B together counts as B.
                if (g.IsButtonDown(Buttons.B))
                {
                    if (!bDown)
                    {
                        Game.StopSound(gameWonMusic);
                        DisplayBuy();
                        Game.GameState = TrivGame.GameStateEnum.LevelSelect;
                        aDown = false;
                    }
                    bDown = true;
                }
                else if (g.IsButtonDown(Buttons.A))
                {
                    if (!aDown)
                    {
                        Game.StopSound(gameWonMusic);
                        Game.GameState = TrivGame.GameStateEnum.Questions;
                        bDown = false;
                    }
                    aDown = true;
                }
                else
                {
                    // Both buttons up clears both flags, arming the next press of either.
                    aDown = bDown = false;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Consumes the gate first, so later calls do nothing until Reset rearms it. The
        /// marketplace opens only in trial mode when the game is not marked full, the guide is
        /// closed and the signed-in gamer on the chosen pad may buy content; an exception from
        /// ShowMarketplace is ignored, and the search stops at the first such gamer.
        /// </summary>
        private void DisplayBuy()
        {
            if (buyMessage)
            {
                buyMessage = false;
                if (!Game.GameFull && Guide.IsTrialMode && !Guide.IsVisible)
                {
                    for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                    {
                        if (Gamer.SignedInGamers[i].PlayerIndex == Game.PlayerIndex)
                        {
                            if (Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent && !Guide.IsVisible)
                            {
                                try
                                {
                                    Guide.ShowMarketplace(Gamer.SignedInGamers[i].PlayerIndex);
                                }
                                catch { }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Render this component.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Draw(GameTime gameTime)
        {
            // Rebuilt each frame from LastScore and truncated, so 0.875 gives 87, which is placed
            // into the format string stored under the level-complete key.
            this.percentCorrect = String.Format(
                this.Game.GameStrings[TrivGame.GameStringKeys.LEVEL_COMPLETE_CORRECT],
                (int)(this.Game.LastScore * 100));

            // Level images are numbered from one, so CurrentLevel 0 loads level1; the mask is then
            // drawn over it in the same rectangle.
            SpriteBatch.Draw(this.Game.Content.Load<Texture2D>("textures\\level_images\\level" + (this.Game.CurrentLevel + 1)),
                this.iconRect, Color.White * this.textAlpha);

            SpriteBatch.Draw(this.Game.Content.Load<Texture2D>("textures\\level_images\\mask"),
                this.iconRect, Color.White * this.textAlpha);

            // The bottom panel is inset 25 px at the sides and spans from 200 to 50 px above the
            // bottom edge; at 1024x768 that covers x 25 to 999 and y 568 to 718.
            SpriteBatch.Draw(this.Game.Content.Load<Texture2D>("textures\\level_complete_bottom"),
                new Rectangle(25, this.Game.Resolution.Y - 200, this.Game.Resolution.X - 50, 150),
                Color.White * this.textAlpha);

            // Each text is drawn twice, black offset by 4 px first and then white on top, giving a
            // drop shadow.
            this.SpriteBatch.DrawString(this.subtitleFont, this.percentCorrect,
                new Vector2(50, this.Game.Resolution.Y - 150) + new Vector2(4, 4),
                Color.Black * this.textAlpha);

            this.SpriteBatch.DrawString(this.subtitleFont, this.percentCorrect,
                new Vector2(50, this.Game.Resolution.Y - 150),
                Color.White * this.textAlpha);

            string levelTitle = this.Game.GameLevelData[this.Game.CurrentLevel].LongTitle;
            Vector2 titleSize = this.subtitleFont.MeasureString(levelTitle);
            // Centred horizontally: a 300 px wide title on a 1024 px screen starts at x 362; the
            // vertical position is fixed at 500.
            Vector2 titlePos = new Vector2(
                this.Game.Resolution.X / 2 - titleSize.X / 2, 500);

            this.SpriteBatch.DrawString(this.subtitleFont, levelTitle,
                titlePos + new Vector2(4, 4),
                Color.Black * this.textAlpha);

            this.SpriteBatch.DrawString(this.subtitleFont, levelTitle,
                titlePos,
                Color.White * this.textAlpha);

            string subTitle = this.Game.GameLevelData[this.Game.CurrentLevel].SubTitle;
            Vector2 subTitleSize = this.subtitleSmallFont.MeasureString(subTitle);
            Vector2 subTitlePos = new Vector2(
                this.Game.Resolution.X / 2 - subTitleSize.X / 2, 535);

            this.SpriteBatch.DrawString(this.subtitleSmallFont, subTitle,
                subTitlePos + new Vector2(4, 4),
                Color.Black * this.textAlpha);

            this.SpriteBatch.DrawString(this.subtitleSmallFont, subTitle,
                subTitlePos,
                Color.White * this.textAlpha);

            SpriteBatch.Draw(this.Game.Content.Load<Texture2D>("textures\\a_retry"),
                new Rectangle(745, this.Game.Resolution.Y - 190, 120, 120),
                Color.White * this.textAlpha);

            SpriteBatch.Draw(this.Game.Content.Load<Texture2D>("textures\\b_see_levels"),
                new Rectangle(870, this.Game.Resolution.Y - 190, 120, 120),
                Color.White * this.textAlpha);


            // Button glyphs are 88 px squares placed 15 px in and 30 px down inside each 120 px
            // prompt tile.
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonOn_A"),
                new Rectangle(760, Game.Resolution.Y - 160, 88, 88),
                Color.White * this.textAlpha);
            SpriteBatch.Draw(Game.Content.Load<Texture2D>("textures\\buttons\\buttonOn_B"),
                new Rectangle(885, Game.Resolution.Y - 160, 88, 88),
                Color.White * this.textAlpha);
            

            base.Draw(gameTime);
        }

        /// <summary>
        /// Runs on each entry through the GameState setter, restarting the fade and the victory
        /// cue.
        /// </summary>
        public override void Reset()
        {
            this.textAlpha = 0.0f;
            gameWonMusic = Game.PlaySound("gamewon");
            this.aDown = this.bDown = true;

            // Next(3) yields 0, 1 or 2, so the offer is rearmed one time in three; otherwise the
            // gate keeps whatever value it already had.
            int r = random.Next(3);

            if (r == 0)
            {
                buyMessage = true;

            }

        }
    }
}
