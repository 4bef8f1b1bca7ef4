/*
 * Shared base for pooled bullet collections. Add takes a sprite from the pool, sets it up from the
 * abstract per-player hooks a subclass supplies, and counts live bullets per id. Update moves
 * every bullet and passes those at the client bounds to RemoveFromScreen, which by default calls
 * Remove to give the sprite back to the pool. GetCollidedBullet lets callers test a target against
 * the live bullets. The id given to Add is both the key of the per-id count and the player index
 * passed to every hook.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ResourcePool;

namespace IxsaNia
{
    public abstract class Bullets
    {
        protected Pool<AutomatedSprite> bulletsPool;

        protected Rectangle clientRect;
        protected Game theGame;
        protected GameLevelManager gameLevelManager;

        private float currentSpeed;
        private Vector2 speed;
        private float initSpeed = 300.0f;
        private float speedIncrement = 2.5f;
        private float maxSpeed = 250.0f;
        private float minSpeed = 30.0f;

        private int animateSpeed = 32;

        private List<Sprite> toRemove = new List<Sprite>(20);
        protected List<AutomatedSprite> bullets = new List<AutomatedSprite>();
        /// <summary>
        /// Live bullet count per id; an id gets a 0 entry the first time Add sees it.
        /// </summary>
        protected Dictionary<int, int> mapBulletIdToCount = new Dictionary<int, int>(5);

        public List<AutomatedSprite> BulletList
        {
            get { return bullets; }
        }

        public int NumActiveBullets
        {
            get { return bullets.Count; }
        }

        // Derived classes need to implement the following

        public abstract int PoolCapacity { get; }
        public abstract Point SpriteSheetDimensions { get; }
        public abstract Point SpriteDimensions(int playerIndex);
        public abstract int MaxActiveBullets(int playerIndex);
        public abstract int AnimateSpeed { get; }
        public abstract Vector2 Speed(int playerIndex);
        public abstract int CollisionOffset { get; }

        public abstract Texture2D BulletTexture(int playerIndex);
        public abstract void LoadContent();

        public virtual Point BulletOrigin(int playerIndex)
        {
            return Point.Zero;
        }

        public Bullets(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;    
            this.gameLevelManager = gameLevelManager;

            currentSpeed = initSpeed;
            speed = new Vector2(0, -initSpeed);

            // PoolCapacity is a virtual call made from this constructor, so an override runs
            // before the derived constructor body and must not depend on fields that body sets.
            bulletsPool = new Pool<AutomatedSprite>(null, PoolCapacity, true);
        }

        public virtual bool Add(Vector2 pos, float layerDepth, int id)
        {
            if (!mapBulletIdToCount.ContainsKey(id))
                mapBulletIdToCount[id] = 0;

            // check once more!
            if (mapBulletIdToCount[id] >= MaxActiveBullets(id))
                return false;

            // Past the cap check, the pooled sprite is always added and counted; with
            // MaxActiveBullets(0) of 3 and three live bullets for id 0, Add returns false before
            // reaching here.
            AutomatedSprite bullet = bulletsPool.New("Bullet");
            bullet.Init(BulletTexture(id), pos, SpriteDimensions(id), CollisionOffset,
                        new Point(0, 0), SpriteSheetDimensions, Speed(id), AnimateSpeed, "", 0);
            bullet.LayerDepth = layerDepth;
            bullet.NumID = id;
            Point origin = BulletOrigin(id);
            bullet.origin.X = origin.X;
            bullet.origin.Y = origin.Y;

            bullets.Add(bullet);
            mapBulletIdToCount[id]++;

            return true;
        }

        public virtual AutomatedSprite GetCollidedBullet(Sprite enemy)
        {
            // Returns the first colliding bullet in list order, so at most one per call.
            foreach (AutomatedSprite bullet in bullets)
            {
                // bullets moving downwards can't hit an enemy
                if (bullet.Speed.Y > 0)
                    continue;

                // Y grows downward on screen, so only bullets moving up or not moving vertically
                // reach this test.
                if (bullet.HasCollided(enemy))
                    return bullet;
            }

            return null;
        }

        public void Remove(AutomatedSprite bullet)
        {
            // The count is kept from going below zero; the sprite is then dropped from the list
            // and given back to the pool, so callers must not use it afterwards.
            if (mapBulletIdToCount[bullet.NumID] > 0)
                --mapBulletIdToCount[bullet.NumID];

            bullets.Remove(bullet);
            bulletsPool.Return(bullet);
        }

        public virtual void RemoveFromScreen(AutomatedSprite bullet)
        {
            Remove(bullet);
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (AutomatedSprite bullet in bullets)
            {
                bullet.Draw(gameTime, spriteBatch);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            // Removal waits for the second loop because taking items out of bullets while
            // enumerating it would throw.
            toRemove.Clear();

            foreach (Sprite bullet in bullets)
            {
                bullet.Update(gameTime, clientRect);
                if (bullet.HasReachedBounds(clientRect))
                {
                    toRemove.Add(bullet);
                }
            }

            foreach (AutomatedSprite bullet in toRemove)
            {
                RemoveFromScreen(bullet);
            }
        }
    }
}
