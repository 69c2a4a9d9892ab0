using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TriviaGame.states
{
    /// <summary>
    /// This abstract class defines properties that must be exposed by all Game State
    /// components.
    /// </summary>
    public abstract class GameStateComponent : DrawableGameComponent
    {
        /// <summary>
        /// TrivGame is the XNA game for this program.
        /// </summary>
        public TrivGame Game
        {
            // Holds the concrete TrivGame so states can reach its members without casting from the
            // base Game.
            get { return _game; }
            private set { _game = value; }
        }
        private TrivGame _game;

        /// <summary>
        /// SpriteBatch to use for rendering. Make sure it is properly
        /// configured by users of this class.
        /// </summary>
        protected SpriteBatch SpriteBatch
        {
            // Every state gets the batch that TrivGame begins and ends around each state's Draw,
            // so states only issue draw calls and never call Begin or End.
            get { return _spriteBatch; }
            private set { _spriteBatch = value; }
        }
        private SpriteBatch _spriteBatch;

        /// <summary>
        /// Construct a new GameStateComponent type object.
        /// </summary>
        /// <param name="game">Reference to the Game object for the application.</param>
        /// <param name="spriteBatch">SpriteBatch object to use for rendering.</param>
        public GameStateComponent(TrivGame game,
            SpriteBatch spriteBatch) :
            base(game)
        {
            // Set once here; the private setters keep every later state change inside this class.
            Game = game;
            SpriteBatch = spriteBatch;
        }

        /// <summary>
        /// Perform initial Load of assets, if any.
        /// </summary>
        public override void Initialize()
        {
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
            base.Update(gameTime);
        }

         /// <summary>
        /// Reset state for this state. Can include restarting a level, resetting score, etc.
        /// </summary>
        public abstract void Reset();
    }

}
