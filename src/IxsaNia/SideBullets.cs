/*
 * Rockets fired sideways by the side guns, built on the pooled Bullets base. AddLeft and AddRight
 * set isAddingLeft before calling Add, and Speed and Add read it within that call to pick
 * direction and mirroring, so a direct Add uses whichever side was set last. Add caps each player
 * at two live rockets and refuses while that player's fire timer is above zero. Update moves each
 * rocket, lays a trail behind it, and at the client bounds plays a sound and removes it with a
 * small explosion. While SideGuns is the current power-up, GetCollidedBullet also counts hits per
 * rocket toward a bonus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace IxsaNia
{
    public class SideBullets : Bullets
    {
        const int rocketWidth = 16;
        const int rocketHeight = 11;

        private bool isAddingLeft;

        /// <summary>
        /// Static, so every SideBullets instance shares the textures loaded by the latest
        /// LoadContent call; the trail uses the same texture as the rocket, drawn with its own
        /// origin.
        /// </summary>
        static Texture2D rocketTexture;
        static Texture2D bulletTrailRedTexture;

        /// <summary>
        /// Per-player seconds; Update lowers each by elapsed time and Add refuses while a value is
        /// above zero.
        /// </summary>
        private float[] fireTimers = new float[GameConstants.MaxPlayers];

        /// <summary>
        /// Offsets from the rocket position; RemoveFromScreen uses the right one for rockets moving
        /// right and the left one otherwise.
        /// </summary>
        private Vector2 explosionOffsetRight = new Vector2(-20, -8);
        private Vector2 explosionOffsetLeft = new Vector2(10, -8);
        private int explosionAnimateSpeed = 8;
        System.Random rnd = new System.Random();
        List<Sprite> toRemove = new List<Sprite>(20);
        /// <summary>
        /// Counts hits per rocket while side guns are active; every fourth hit awards a bonus and
        /// resets the count. Add clears the count of a pooled rocket when it is reused.
        /// </summary>
        Dictionary<AutomatedSprite, int> mapBulletToNumHit = new Dictionary<AutomatedSprite, int>(20); 

        /// <summary>
        /// Only a new key is set to 1; an existing count is left untouched.
        /// </summary>
        void AddToDictionary(Dictionary<Sprite, int> dict, Sprite key)
        {
            if (!dict.ContainsKey(key))
                dict[key] = 1;
        }

        public SideBullets(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
                fireTimers[i] = 0.0f;
        }

        public override int MaxActiveBullets(int playerIndex)
        {
            Game1 theGame1 = theGame as Game1;

            // The cap comes from the gameplay state; this class's own Add applies a fixed limit of
            // two and does not call this.
            return theGame1.GameplayStateManager.GetPlayerMaxNumBullets(playerIndex);
        }

        public override AutomatedSprite GetCollidedBullet(Sprite enemy)
        {
            // Side rockets have zero Y speed, so the base's skip of downward bullets never
            // excludes them.
            AutomatedSprite collidedBullet = base.GetCollidedBullet(enemy);

            // if powerup side gun not active then just return the collision result
            if (collidedBullet == null || 
                gameLevelManager.PowerupManager.CurrentPowerupType != PowerUpDownManager.PowerupTypes.SideGuns)
                return collidedBullet;

            // Trace: the first hit stores 1, the second and third raise it to 3, the fourth
            // reaches 4, adds a bonus above the rocket and resets to 0, so the next bonus comes on
            // the eighth hit.
            if (mapBulletToNumHit.ContainsKey(collidedBullet))
            {
                ++mapBulletToNumHit[collidedBullet];

                if (mapBulletToNumHit[collidedBullet] >= 4)
                {
                    // Both points are offsets from the rocket's position, and the rocket's NumID
                    // is passed along with them.
                    gameLevelManager.FloatingScores.AddSideRocketBonus(collidedBullet.Position + new Vector2(20, -50),
                                                                       collidedBullet.Position + new Vector2(30, -20),
                                                                       collidedBullet.NumID);
                    mapBulletToNumHit[collidedBullet] = 0;
                }
            }
            else
            {
                mapBulletToNumHit[collidedBullet] = 1;
            }

            return collidedBullet;
        }

        public override int PoolCapacity
        {
            get { return PoolConstants.sideRocketsCapacity; }
        }

        public override int CollisionOffset
        {
            get { return 0; }
        }

        public override int AnimateSpeed
        {
            get { return 0; }
        }

        public override Vector2 Speed(int playerIndex)
        {
            Game1 theGame1 = theGame as Game1;

            float bulletSpeed = theGame1.GameplayStateManager.GetPlayerBulletSpeed(playerIndex);

            // isAddingLeft was set by AddLeft or AddRight just before Add called here; left gives
            // negative X speed, right positive, and Y is always 0.
            if (isAddingLeft)
                return new Vector2(-bulletSpeed, 0);

            return new Vector2(bulletSpeed, 0);
        }

        public override Point SpriteDimensions(int playerIndex)
        {
            return new Point(rocketWidth, rocketHeight);
        }

        public override Point SpriteSheetDimensions
        {
            get { return new Point(1, 1); }
        }

        public override Texture2D BulletTexture(int playerIndex)
        {
            return rocketTexture;
        }

        public override Point BulletOrigin(int playerIndex)
        {
            return new Point(SpriteOrigins.ox_playerrocketRotated, SpriteOrigins.oy_playerrocketRotated);
        }

        public override void LoadContent()
        {
            rocketTexture = theGame.Content.Load<Texture2D>("images\\bigTexture1");
            bulletTrailRedTexture = rocketTexture;
        }

        public bool AddLeft(Vector2 pos, float layerDepth, int id)
        {
            isAddingLeft = true;
            return Add(pos, layerDepth, id);
        }

        public bool AddRight(Vector2 pos, float layerDepth, int id)
        {
            isAddingLeft = false;
            return Add(pos, layerDepth, id);
        }

        /// <summary>
        /// Replaces the base Add rather than extending it, adding the fire-timer gate, a fixed cap
        /// and mirroring.
        /// </summary>
        public override bool Add(Vector2 pos, float layerDepth, int id)
        {
            // don't fire on auto-fire basis for now
            if (fireTimers[id] > 0.0f)
                return false;

            if (!mapBulletIdToCount.ContainsKey(id))
                mapBulletIdToCount[id] = 0;

            // max 2 active rockets at one time (max 1 per side gun)
            if (mapBulletIdToCount[id] >= 2)
                return false;

            AutomatedSprite bullet = bulletsPool.New("SideBullet");
            mapBulletToNumHit.Remove(bullet);
            bullet.Init(BulletTexture(id), pos, SpriteDimensions(id), CollisionOffset,
                        new Point(0, 0), SpriteSheetDimensions, Speed(id), AnimateSpeed, "", 0);

            bullet.LayerDepth = layerDepth;
            bullet.NumID = id;

            Point origin = BulletOrigin(id);
            bullet.origin.X = origin.X;
            bullet.origin.Y = origin.Y;

            // Only rockets added through AddRight are mirrored.
            if (!isAddingLeft)
                bullet.SpriteEffects = SpriteEffects.FlipHorizontally;

            bullets.Add(bullet);
            mapBulletIdToCount[id]++;

            return true;
        }

        public override void RemoveFromScreen(AutomatedSprite bullet)
        {
            // Example: a rocket at (790, 300) moving right explodes at (770, 292); one moving left
            // at (0, 300) explodes at (10, 292).
            if (bullet.Speed.X > 0)
                gameLevelManager.SmallExplosions.Add(bullet.Position + explosionOffsetRight, SmallExplosions.NextLayerDepth,
                                                     explosionAnimateSpeed, "SideGunBullet");
            else
                gameLevelManager.SmallExplosions.Add(bullet.Position + explosionOffsetLeft, SmallExplosions.NextLayerDepth,
                                                     explosionAnimateSpeed, "SideGunBullet");

            // Base removal then lowers the player's count and returns the rocket to the pool.
            base.RemoveFromScreen(bullet);
        }

        protected void AddBulletTrail(Vector2 pos)
        {
            // pos is a copy of the Vector2, so shifting it down 4 pixels moves only the trail, not
            // the rocket.
            pos.Y += 5 - 1;
            gameLevelManager.Trails.AddSideRocketBulletTrail(pos, SpriteConstants.bulletTrailLayerDepth, "p bullet trail",
                                            bulletTrailRedTexture, 
                                            SpriteOrigins.ox_bullettrailredRotated, SpriteOrigins.oy_bullettrailredRotated);
        }

        public override void Update(GameTime gameTime)
        {
            // Timers are lowered every frame and are not clamped at zero.
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
                fireTimers[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            toRemove.Clear();

            foreach (Sprite bullet in bullets)
            {
                bool explosionAdded = false;

                // Replaces the base Update, adding a trail per rocket each frame and an explosion
                // sound for each rocket at the bounds.
                bullet.Update(gameTime, clientRect);

                AddBulletTrail(bullet.Position);

                if (bullet.HasReachedBounds(clientRect))
                {
                    (theGame as Game1).SoundManager.PlaySmallExplosionSound();

                    if(!explosionAdded)
                        toRemove.Add(bullet);

                    explosionAdded = true;
                }
            }

            // Removal waits until enumeration ends, as in the base class.
            foreach (AutomatedSprite bullet in toRemove)
            {
                RemoveFromScreen(bullet);
            }
        }
    }
}
