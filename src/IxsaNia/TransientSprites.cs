/*
 * Manages a set of short-lived sprites, either text or animated sheet frames, that are updated and
 * drawn each frame until each reports itself finished. Sprites are taken from a pool and returned
 * to it, so the Add overloads and Update form a cycle: Add takes a pooled KickSprite, initializes
 * it from the subclass's abstract properties and appends it to the live list; Update advances
 * every live sprite, calls IsFinishedCallback for finished ones and then returns them to the pool.
 * Subclasses supply the texture, font, sheet layout, animation settings, pool capacity and content
 * loading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    public abstract class TransientSprites
    {
        /// <summary>
        /// Reuses KickSprite objects rather than allocating one per Add; its capacity comes from
        /// PoolCapacity.
        /// </summary>
        ResourcePool.Pool<KickSprite> transientsPool;

        private List<KickSprite> transients = new List<KickSprite>(10000);
        /// <summary>
        /// Scratch list reused by Update to hold finished sprites; it is cleared at the start of
        /// each update.
        /// </summary>
        private List<Sprite> toRemove = new List<Sprite>(10000);

        protected Rectangle clientRect;
        protected Game theGame;
        protected GameLevelManager gameLevelManager;

        protected List<KickSprite> Transients
        {
            get { return transients; }
        }


        public int NumActiveSprites
        {
            get { return transients.Count; }
        }
        
        public abstract SpriteFont SpriteFont
        {
            get;
        }

        public abstract Texture2D Texture
        {
            get;
        }

        public abstract int NumFramesToAnimate
        {
            get;
        }

        public abstract int AnimateSpeed
        {
            get;
        }

        public abstract Point SheetDimensions
        {
            get;
        }

        public abstract Point FrameDimensions
        {
            get;
        }

        public virtual Point Origin
        {
            get 
            {
                return Point.Zero;
            }
        }

        public abstract int PoolCapacity
        {
            get;
        }


        /// <summary>
        /// PoolCapacity is read here, from the base constructor, before any derived constructor
        /// body runs, so overrides must not rely on state set there.
        /// </summary>
        public TransientSprites(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;
            transientsPool = new ResourcePool.Pool<KickSprite>(null, PoolCapacity, true);
        }
        

        // Text-type Add() function.
        public virtual KickSprite Add(Vector2 pos, String text, float layerDepth, string id)
        {
            KickSprite transient = transientsPool.New(id);
            transient.Init(null, pos, new Point(0,0), 0, new Point(0,0), new Point(1,2), Vector2.Zero, 0, "", 0, false);
            transient.LayerDepth = layerDepth;
            transient.SpriteFont = SpriteFont;
            transient.Text = text;
            // Origin is read once and copied field by field into the sprite's origin.
            Point o = Origin;
            transient.origin.X = o.X;
            transient.origin.Y = o.Y;
            transients.Add(transient);
            return transient;
        }


        // Sprite-type Add() function using the default animation speed.
        public virtual KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            return Add(pos, layerDepth, AnimateSpeed, id);
        }

        
        // Sprite-type Add() function.
        public virtual KickSprite Add(Vector2 pos, float layerDepth, int animateSpeed, string id)
        {
            KickSprite transient = transientsPool.New(id);
            transient.Init(Texture, pos, FrameDimensions, 0, new Point(0,0), SheetDimensions, Vector2.Zero, animateSpeed, "", 0, false);
            transient.LayerDepth = layerDepth;
            transient.NumFramesToAnimate = NumFramesToAnimate;
            Point o = Origin;
            transient.origin.X = o.X;
            transient.origin.Y = o.Y;
            transients.Add(transient);
            return transient;
        }


        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Sprite transient in transients)
            {
                transient.Draw(gameTime, spriteBatch);
            }
        }


        public virtual void Update(GameTime gameTime)
        {
            toRemove.Clear();

            foreach (KickSprite transient in transients)
            {
                transient.Update(gameTime, clientRect);

                // Removal is deferred to the second loop because changing transients inside this
                // foreach would throw.
                if (transient.IsFinished)
                {
                    IsFinishedCallback(transient);
                    toRemove.Add(transient);
                }
            }

            foreach (KickSprite transient in toRemove)
            {
                // The callback above has already run, so a subclass sees each finished sprite
                // before it is recycled.
                transients.Remove(transient);
                transientsPool.Return(transient);
            }
        }


        // Called for each transient that has finished, before it is returned to the pool.
        protected abstract void IsFinishedCallback(KickSprite ks);
        public abstract void LoadContent();
    }
}
