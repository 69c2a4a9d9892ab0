/*
 * Loads the avatar of the signed-in gamer whose player index matches the game's, builds a renderer
 * and an animation for it, and draws it on the question screen. The avatar description is fetched
 * asynchronously, and GetAvatarDes replaces the renderer and sets its camera when the fetch
 * completes. Signing in or out starts a new fetch. Update fades a black overlay from opaque to
 * clear, and Draw renders the avatar with that overlay on top while it is still fading or being
 * held.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

#endregion

namespace TriviaGame {
    /// <summary>
    /// Draws the player's avatar, under a fading black overlay, on the question screen.
    /// </summary>
    public class AvatarManager : DrawableGameComponent{

		/// <summary>
		/// Must be assigned before Draw runs while the overlay is active, because Draw begins and
		/// ends this batch itself.
		/// </summary>
		public SpriteBatch spriteBatch { get; set; }
       
        #region FIELDS
        AvatarDescription avatarDesc;
        AvatarRenderer avatarRenderer;

        AvatarAnimation avatarAnimation;

		

        /// <summary>
        /// These keep the overlay drawn for at least stayBlackTime seconds and then re-arm
        /// drawMask.
        /// </summary>
        bool stayBlack = true;
        float stayBlackTime = 0.5f;
        float stayBlackTimer = 0.0f;

        bool drawMask = true;

        public float EffectAlpha {
            get { return effectAlpha; }
            set { effectAlpha = value; }
        }
        float effectAlpha = 1.0f;

        #endregion

        public AvatarManager(TrivGame game)
            : base(game) {
                // Draws only in the Questions state, after the game's sprite batch has ended, so
                // the avatar and overlay go on top of that frame's sprites.
                game.AfterSpritebatchEnd += new TrivGame.AfterSpritebatchEndHandler(game_AfterSpritebatchEnd);
                SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
                SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        void game_AfterSpritebatchEnd(GameTime gameTime) {
            if (((TrivGame)Game).GameState == TrivGame.GameStateEnum.Questions) {
                Draw(gameTime);
            }
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e) {
            UpdateAvatar();
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e) {
            UpdateAvatar();
        }

        /// <summary>
        /// Runs when the asynchronous fetch completes. It disposes the previous renderer before
        /// replacing it and resets the animation to Stand0, so any preset set earlier through
        /// SetAnimation is lost.
        /// </summary>
        protected void GetAvatarDes(IAsyncResult r) {
            avatarDesc = AvatarDescription.EndGetFromGamer(r);

            if (avatarRenderer != null)
                avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(avatarDesc, true);

            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);

            // Shrinks the avatar to half size, turns it 225 degrees about Y, and moves it left and
            // down.
            avatarRenderer.World = Matrix.CreateScale(0.5f) * Matrix.CreateRotationY(MathHelper.ToRadians(225)) * Matrix.CreateTranslation(new Vector3(-0.4f, -0.9f, 0f));
            // The aspect ratio is read when the callback runs.
            avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), Game.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200.0f);
            avatarRenderer.View = Matrix.CreateLookAt(new Vector3(0, 1f, 3f), new Vector3(1f, 0f, 0f), Vector3.Up);
        }

        public void SetAnimation(AvatarAnimationPreset preset) {
            avatarAnimation = new AvatarAnimation(preset);
        }

        public AvatarBodyType BodyType {
            // avatarDesc stays null until the first fetch completes.
            get { return avatarDesc.BodyType; }
        }

        public override void Initialize() {
            InitAvatar();

            base.Initialize();
        }

        private void InitAvatar() {
            // Defaults to the first signed-in gamer if none matches. With nobody signed in, the
            // indexing throws and the catch discards the exception.
            int signedInIndex = 0;
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++) {
                if (SignedInGamer.SignedInGamers[i].PlayerIndex == ((TrivGame)Game).PlayerIndex) {
                    signedInIndex = i;
                    break;
                }
            }

            // ### RECOVER ABEND FROM NO DATA! ###
            try {
                AvatarDescription.BeginGetFromGamer(SignedInGamer.SignedInGamers[signedInIndex], GetAvatarDes, null);
            }
            catch {
            }
			
            // Restarts the overlay at fully black.
            stayBlack = true;
            effectAlpha = 1.0f;
        }

        /// <summary>
        /// Same lookup as InitAvatar, but leaves the overlay state unchanged.
        /// </summary>
        public void UpdateAvatar() {
            int signedInIndex = 0;
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++) {
                if (SignedInGamer.SignedInGamers[i].PlayerIndex == ((TrivGame)Game).PlayerIndex) {
                    signedInIndex = i;
                    break;
                }
            }
            try {
                AvatarDescription.BeginGetFromGamer(SignedInGamer.SignedInGamers[signedInIndex], GetAvatarDes, null);
            }
            catch {
            }
        }

		public override void  Update(GameTime gameTime) {
            if (stayBlack) {
                stayBlackTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (stayBlackTimer > stayBlackTime) {
                    stayBlackTimer = 0.0f;
                    drawMask = true;
                    stayBlack = false;
                }
            }

            if (drawMask) {
                // Alpha drops 0.01 per update, so 1.0 reaches 0 after about 100 updates, roughly
                // 1.7 seconds at 60 updates per second.
                effectAlpha -= 0.01f;
                effectAlpha = MathHelper.Clamp(effectAlpha, 0, 1);

                if (effectAlpha == 0) {
                    drawMask = false;
                }
            }

            if (avatarRenderer != null && avatarRenderer.State == AvatarRendererState.Ready) {
                // The animation advances only once the renderer is Ready, and it loops.
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }
			base.Update(gameTime);
		}
		
        public override void Draw(GameTime gameTime) {

            try {
                // Before the first load the renderer is null, and the exception is discarded, so
                // nothing is drawn.
                avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);
            }
            catch {
            }
            

            if (drawMask || stayBlack) {
                spriteBatch.Begin();
                // The rectangle leaves 25 pixels at the left, right and bottom and 175 at the top.
                // The black tint is scaled by effectAlpha.
                spriteBatch.Draw(Game.Content.Load<Texture2D>(@"textures\question_image_bg"), new Rectangle(25, 175, ((TrivGame)Game).Resolution.X - 50, ((TrivGame)Game).Resolution.Y - 200), Color.Black * effectAlpha);
                spriteBatch.End();
            }
            

			
            base.Draw(gameTime);
        }
	}
}
