/*
 * A pool of short explosion animations cut from a shared texture sheet. Every frame value the
 * TransientSprites base needs comes from the overrides here: a 5 by 5 sheet of 32 by 32 pixel
 * frames, all 25 played at 32 ms each, so one explosion lasts about 800 ms. The texture and the
 * layer depth counter are static, so all instances share them, and LoadContent must run before any
 * explosion is drawn.
 */
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace IxsaNia
{
    public class SmallExplosions : TransientSprites
    {
        // variables
        const int animateSpeed = 32; // millisecs frame/anim
        const int numFramesToAnimate = 25; // animate all the grid
        /// <summary>
        /// Shared by every instance and advanced only through NextLayerDepth.
        /// </summary>
        static float currentLayerDepth = SpriteConstants.explosionLayerDepthMin;
        static Texture2D explosionTexture;

        /// <summary>
        /// Each read adds 0.0001 and wraps back to the minimum on reaching the maximum. Explosions
        /// added one after another therefore get slightly different depths inside the explosion
        /// band.
        /// </summary>
        public static float NextLayerDepth
        {
           get
            {
                currentLayerDepth += .0001f;
                if (currentLayerDepth >= SpriteConstants.explosionLayerDepthMax)
                {
                    currentLayerDepth = SpriteConstants.explosionLayerDepthMin;
                }
                return currentLayerDepth;
            }
        }

        /// <summary>
        /// 5 x 5 gives 25 frames, which matches numFramesToAnimate.
        /// </summary>
        Point sheetDimensions = new Point(5, 5); // row col
        Point frameDimensions = new Point(32, 32); // point1 (x,y) sheetdim / point2 (width,height) = total img bounds size

        public SmallExplosions(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
        }

        public override int PoolCapacity
        {
            get { return PoolConstants.smallExplosionsCapacity; }
        }

        /// <summary>
        /// Both Add overloads only forward to the base, which takes a sprite from the pool.
        /// </summary>
        public override KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            return base.Add(pos, layerDepth, id);
        }

        public override KickSprite Add(Vector2 pos, float layerDepth, int animateSpeed, string id)
        {
            return base.Add(pos, layerDepth, animateSpeed, id);
        }

        #region overrides

        public override Texture2D Texture
        {
            get { return explosionTexture; }
        }

        public override Point Origin
        {
            get {  return new Point(SpriteOrigins.ox_bulletexplosion, SpriteOrigins.oy_bulletexplosion); }
        }

        public override SpriteFont SpriteFont
        {
            // Explosions draw no text, so no font is supplied.
            get { return null; }
        }

        public override Point FrameDimensions
        {
            get { return frameDimensions; }
        }

        public override int NumFramesToAnimate
        {
            get { return numFramesToAnimate; }
        }

        public override Point SheetDimensions
        {
            get { return sheetDimensions; }
        }

        public override void LoadContent()
        {
            // Loads into the static field, so every instance draws from the same texture.
            explosionTexture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");
        }

        /// <summary>
        /// Nothing extra happens when an explosion finishes.
        /// </summary>
        protected override void IsFinishedCallback(KickSprite ks)
        {
            // Intentionally left empty
        }

        public override int AnimateSpeed
        {
            get { return animateSpeed; }
        }
        #endregion


    } //end class
} // namespace
