/*
 * Abstract base for shader effects. A subclass names its effect asset through GetEffectPath,
 * LoadContent loads that asset into the effect field, and the subclass supplies Update and a Draw
 * that receives a render target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IxsaNia
{
    public abstract class Shader
    {
        protected Effect effect;

        protected Game1 theGame;
        protected GameLevelManager gameLevelManager;

        /// <summary>
        /// Exposed read-only through IsEnabled; only subclasses can change it.
        /// </summary>
        protected bool isEnabled;
        public bool IsEnabled { get { return isEnabled;  } }

        public abstract string GetEffectPath();

        public Shader(Game1 theGame, GameLevelManager gameLevelManager)
        {
            this.gameLevelManager = gameLevelManager;
            this.theGame = theGame;
        }

        public virtual void LoadContent()
        {
            effect = theGame.Content.Load<Effect>(GetEffectPath());
        }

        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch, RenderTarget2D renderTarget);
        public abstract void Update(GameTime gameTime);
    }
}
