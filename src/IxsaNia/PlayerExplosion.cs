/*
 * Provides the player explosion animation for the pooled TransientSprites base. It supplies the
 * pool size, the shared texture, where the animation sits in that texture, and the frame layout,
 * count and speed. The texture is static, so it is loaded once and shared by every instance. Add
 * passes straight through to the base.
 */
using ResourcePool;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    public class PlayerExplosion : TransientSprites
    {
        private const int animateSpeed=32;
        /// <summary>
        /// 25 frames fill the 5×5 sheet exactly. At 64×64 pixels per frame, the sheet covers
        /// 320×320 pixels of the texture, starting at Origin.
        /// </summary>
        private const int numFramesToAnimate=25;  

        /// <summary>
        /// Static, so calling LoadContent on any instance replaces the texture for all of them.
        /// </summary>
        private static Texture2D explosionTexture;

        private Point sheetDimensions=new Point(5,5);
        private Point frameDimensions = new Point(64,64);

        public PlayerExplosion(Rectangle clientRect,Game theGame,GameLevelManager gameLevelManager)
            : base(clientRect,theGame,gameLevelManager)
        {
        }

        public override int PoolCapacity
        {
            get { return PoolConstants.playerExplosionsCapacity; }
        }

        public override Texture2D Texture
        {
            get { return explosionTexture; }
        }

        public override Point Origin
        {
            get { return new Point(492, 0); }
        }

        public override KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            return base.Add(pos, layerDepth, id);
        }

        #region Abstract property overrides
        public override int AnimateSpeed
        {
            get { return animateSpeed; }
        }

        public override int NumFramesToAnimate
        {
            get { return numFramesToAnimate; }
        }

        public override Point FrameDimensions
        {
            get { return frameDimensions; }
        }

        public override Point SheetDimensions
        {
            get { return sheetDimensions; }
        }

        public override SpriteFont SpriteFont
        {
            get { return null; }
        }
        #endregion Abstract property overrides

        /// <summary>
        /// Event to handle pooled kicksprite finished, eg. return to pool.
        /// </summary>
        /// <param name="ks">KickSprite that has finished.</param>
        protected override void IsFinishedCallback(KickSprite ks)
        {
            // Nothing to do here
        }

        /// <summary>
        /// Loads the explosion texture data.
        /// </summary>
        public override void LoadContent()
        {
            // The explosion frames are read from a larger shared texture, which is why Origin
            // places the sheet at an offset within it.
            explosionTexture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");
        }
    }
}
