using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    /// <summary>
    /// Handles shared characteristics of the player bullets
    /// </summary>
    public class PlayerBullets : Bullets
    {
        /// <summary>
        /// Maximum number of active bullets for the player
        /// </summary>
        public override int MaxActiveBullets(int playerIndex)
        {
            // The limit comes from gameplay state per player, so powerups or levels can change it
            // between calls.
            return ((Game1)this.theGame).GameplayStateManager.GetPlayerMaxNumBullets(playerIndex);
        }

        /// <summary>
        /// No collision offset for player bullets
        /// </summary>
        public override int CollisionOffset
        {
            get { return(0); }
        }

        #region Bullet Texture and Other Characteristics

        public override Texture2D BulletTexture(int playerIndex)
        {
            // The powerup manager can be absent, so the plain bullet is the fallback in that case.
            if (this.gameLevelManager.PowerupManager == null)
                return bulletTexture;

            if (this.gameLevelManager.PowerupManager.IsRocketsPowerup(playerIndex))
                return rocketTexture;

            return bulletTexture;
        }

        /// <summary>
        /// The Origin of the bullet in the sprite sheet
        /// </summary>
        public override Point BulletOrigin(int playerIndex)
        {
            Point origin = Point.Zero;
            if (this.gameLevelManager.PowerupManager == null)
            {
                // Pixel position of the bullet inside the shared sprite sheet; it must match the
                // sheet loaded in LoadContent.
                origin.X = 489;
                origin.Y = 306;
                return origin;
            }

            if (this.gameLevelManager.PowerupManager.IsRocketsPowerup(playerIndex))
            {
                // Rocket frame sits elsewhere on the same sheet, since every bullet texture is
                // that one image.
                origin.X = 844;
                origin.Y = 37;
                return origin;
            }

            origin.X = 489;
            origin.Y = 306;
            return origin;
        }

        #endregion

        /// <summary>
        /// Timers to control RoF of multiple players.
        /// </summary>
        private float[] fireTimers = new float[GameConstants.MaxPlayers];

        /// <summary>
        /// This bullet has no animation
        /// </summary>
        public override int AnimateSpeed
        {
            get { return (0); }
        }

        /// <summary>
        /// Round explosion makes collision dection point not aligned with bullet path.
        /// Apply offset to make the actual item hit rather than the destination
        /// </summary>
        private Vector2 explosionOffset = new Vector2(-10, 10);

        /// <summary>
        /// Animation speed of small explosions.
        /// </summary>
        private int explosionAnimateSpeed = 8;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientRect"></param>
        /// <param name="theGame"></param>
        public PlayerBullets(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
            // One timer slot per player index 0-3; any player index of 4 or more would index past
            // these arrays.
            for (int i = 0; i < GameConstants.MaxPlayers; ++i)
            {
                this.fireTimers[i] = 0.0f;
            }
        }

        /// <summary>
        /// Delegate to LevelManager to check for collisions with the bullets
        /// </summary>
        /// <param name="enemy"></param>
        /// <returns></returns>
        public override AutomatedSprite GetCollidedBullet(Sprite enemy)
        {
            AutomatedSprite sprite;
            sprite = base.GetCollidedBullet(enemy);

            // No collision, no powerup manager or not rockets, just return
            if ((sprite == null) || (this.gameLevelManager.PowerupManager == null) || (sprite != null && !this.gameLevelManager.PowerupManager.IsRocketsPowerup(sprite.NumID)))
                return sprite;
            
            // For rockets, we want to allow 4 hits before getting the bonus
            // With more than one player, they can share the points per ship
            if (this.mapBulletToNumHit.ContainsKey(sprite) )
            {
                // Counts hits per rocket sprite; on the fourth the bonus is shown and the count
                // returns to 0, so hits 4, 8, 12 each pay out.
                ++this.mapBulletToNumHit[sprite];

                // Bonus points
                if (this.mapBulletToNumHit[sprite] >= 4)
                {
                    // Bonus text is placed relative to the rocket, rising from 20 right and 50 up
                    // to 30 right and 20 up.
                    this.gameLevelManager.FloatingScores.AddRocketBonus(sprite.Position + new Vector2(20, -50), sprite.Position + new Vector2(30,-20), sprite.NumID);
                    this.mapBulletToNumHit[sprite] = 0;
                }
            }
            else
            {
                // First recorded hit for this rocket. Add clears the count of a pooled rocket when
                // it is reused.
                this.mapBulletToNumHit[sprite] = 1;
            }

            return sprite;
        }

        /// <summary>
        /// Temp collection cleared each update and used to remove sprites outside
        /// of the update method for safety
        /// </summary>
        List<Sprite> toRemove = new List<Sprite>(20);

        /// <summary>
        /// Maximum number of bullets to pre-create.
        /// </summary>
        public override int PoolCapacity
        {
            get { return (PoolConstants.playerBulletsCapacity); }
        }

        /// <summary>
        /// Define the speed of the bullets as speed going upwards (could
        /// also be done with max and min, OR could store the value in
        /// the class).
        /// </summary>
        /// <returns></returns>
        public override Vector2 Speed(int playerIndex)
        {
            float val =  ((Game1)this.theGame).GameplayStateManager.GetPlayerBulletSpeed(playerIndex);

            return (new Vector2(0.0f, val));
        }

        /// <summary>
        /// Bullets dimensions are 3 pixels wide by 10 pixels high
        /// </summary>
        public override Point SpriteDimensions(int playerindex)
        {
            // Sizes must match the origin picked in BulletOrigin so the sheet rectangle lines up:
            // 3x10 for bullets, 11x16 for rockets.
            if (this.gameLevelManager.PowerupManager == null)
                return new Point(bulletWidth, bulletHeight);

            if (this.gameLevelManager.PowerupManager.IsRocketsPowerup(playerindex))
                return new Point(PlayerBullets.rocketWidth, PlayerBullets.rocketHeight);

            return new Point(bulletWidth, bulletHeight);
        }

        /// <summary>
        /// Single bullet - no sprite sheet
        /// </summary>
        public override Point SpriteSheetDimensions
        {
            get { return (new Point(1, 1)); }
        }

        private const int bulletWidth = 3;
        private const int bulletHeight = 10;
        private const int rocketWidth = 11;
        private const int rocketHeight = 16;
        private static Texture2D bulletTexture;
        private static Texture2D rocketTexture;

        private static Texture2D bulletTrailRedTexture;
        private static Texture2D bulletTrailBlueTexture;
        private static Texture2D bulletTrailWhiteTexture;
        private static Texture2D bulletTrailGreenTexture;
        private static Texture2D bulletTrailPurpleTexture;
        private static Texture2D bulletTrailPinkTexture;
        private static Texture2D bulletTrailYellowTexture;
        private static Texture2D bulletTrailLightBlueTexture;
        private static Texture2D bulletTrailOrangeTexture;

        /// <summary>
        /// Loads the sprite resources so that they can be mapped to our rectangles
        /// uses sprite sheet to load the bullet texture now too
        /// </summary>
        public override void LoadContent()
        {
            bulletTexture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");

            // All bullet and trail textures share the one sheet; colours differ only by the origin
            // passed with them.
            rocketTexture = bulletTexture;
            bulletTrailBlueTexture = bulletTexture;
            bulletTrailRedTexture = bulletTexture;
            bulletTrailWhiteTexture = bulletTexture;
            bulletTrailGreenTexture = bulletTexture;
            bulletTrailPurpleTexture = bulletTexture;
            bulletTrailPinkTexture = bulletTexture;
            bulletTrailYellowTexture = bulletTexture;
            bulletTrailLightBlueTexture = bulletTexture;
            bulletTrailOrangeTexture = bulletTexture;
        }


        private Point GetRandomBulletTrailOrigin()
        {
            Point origin = Point.Zero;
            // Next(9) yields 0-8, so the default branch is never reached.
            int i = rnd.Next(9);

            switch (i)
            {
                case 0:
                    origin.X = 489;
                    origin.Y = 258;
                    break;

                case 1:
                    origin.X = 847;
                    origin.Y = 53;
                    break;

                case 2:
                    origin.X = 850;
                    origin.Y = 53;
                    break;

                case 3:
                    origin.X = 860;
                    origin.Y = 24;
                    break;

                case 4:
                    origin.X = 860;
                    origin.Y = 0;
                    break;

                case 5:
                    origin.X = 489;
                    origin.Y = 282;
                    break;

                case 6:
                    origin.X = 858;
                    origin.Y = 48;
                    break;

                case 7:
                    origin.X = 844;
                    origin.Y = 53;
                    break;

                case 8:
                    origin.X = 855;
                    origin.Y = 37;
                    break;

                default:
                    origin.X = 850;
                    origin.Y = 53;
                    break;
            }

            return origin;
        }


        private Texture2D GetRandomBulletTrail()
        {
            Texture2D texture;

            int i = rnd.Next(9);

            switch (i)
            {

                case 0:
                    texture = bulletTrailBlueTexture;
                    break;

                case 1:
                    texture = bulletTrailRedTexture;
                    break;

                case 2:
                    texture = bulletTrailWhiteTexture;
                    break;

                case 3:
                    texture = bulletTrailOrangeTexture;
                    break;

                case 4:
                    texture = bulletTrailLightBlueTexture;
                    break;

                case 5:
                    texture = bulletTrailGreenTexture;
                    break;

                case 6:
                    texture = bulletTrailYellowTexture;
                    break;

                case 7:
                    texture = bulletTrailPurpleTexture;
                    break;

                case 8:
                    texture = bulletTrailPinkTexture;
                    break;

                default:
                    texture = bulletTrailWhiteTexture;
                    break;

            }

            return texture;
        }

        /// <summary>
        /// Add the bullet if we are not currently firing - otherwise, return false
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public override bool Add(Vector2 pos, float layerDepth, int id)
        {
            // A positive timer means the player's rate limit has not expired, so the shot is
            // refused.
            if (this.fireTimers[id] > 0.0f)
                return (false);

            // The timer is reset before the base Add, so even a shot the base refuses, such as at
            // the active-bullet limit, restarts the cooldown.
            this.fireTimers[id] = ((Game1)this.theGame).GameplayStateManager.GetPlayerBulletFireRate(id);

            bool added = base.Add(pos, layerDepth, id);
            if (added)
            {
                // The new bullet is last in the list; a reused pooled sprite starts with no hits.
                this.mapBulletToNumHit.Remove(this.bullets[this.bullets.Count - 1]);

                #region Bullet Sound
                // Sound choice follows level type first, then powerup; side guns win over
                // multi-bullets, which win over rockets, when more than one applies.
                switch (((Game1)this.theGame).GameplayStateManager.CurrentLevelType)
                {
                    case GameplayStateManager.EnumLevelType.LevelNormal:
                        if ((this.gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.SideGuns) && (id == this.gameLevelManager.PowerupManager.SideGunsPlayerIndex))
                        {
                            ((Game1)this.theGame).SoundManager.PlaySideGunShotSound();
                        }
                        else if (this.gameLevelManager.PowerupManager.IsMultiBulletsPowerup(id))
                        {
                            ((Game1)this.theGame).SoundManager.PlayMultiBulletShotSound();
                        }
                        else if (this.gameLevelManager.PowerupManager.IsRocketsPowerup(id))
                        {
                            ((Game1)this.theGame).SoundManager.PlayRocketShotSound();
                        }
                        else
                        {
                            ((Game1)this.theGame).SoundManager.PlayLaserShotSound();
                        }
                        break;

                    case GameplayStateManager.EnumLevelType.LevelBonusUFO:
                        ((Game1)this.theGame).SoundManager.PlayMultiBulletShotSound();
                        break;

                    case GameplayStateManager.EnumLevelType.LevelBonusInvaders:
                        ((Game1)this.theGame).SoundManager.PlayLaserShotSound();
                        break;
                }
                #endregion

                // Count shots fired, on every level and in every game type.
                    ((Game1)this.theGame).Stats.IncNumFired(id);

                // Update the side guns shot count if currently a side guns powerup
                if (this.gameLevelManager.PowerupManager != null)
                {
                    // Only the player holding side guns uses up their shot count.
                    if (   (this.gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.SideGuns)
                        && (id == this.gameLevelManager.PowerupManager.SideGunsPlayerIndex) )
                    {
                        PowerupSideGuns side;
                        side = (PowerupSideGuns)this.gameLevelManager.PowerupManager.CurrentPowerup;
                        side.Fire();
                    }
                }
            }

            return (added);
        }

        /// <summary>
        /// Before removing bullet, add small explosion
        /// </summary>
        /// <param name="bullet"></param>
        public override void RemoveFromScreen(AutomatedSprite bullet)
        {
            // Add explosion
            this.gameLevelManager.SmallExplosions.Add(bullet.Position + this.explosionOffset, SmallExplosions.NextLayerDepth, this.explosionAnimateSpeed, "PlayerBullet");

            // Do normal removing
            base.RemoveFromScreen(bullet);
        }

        /// <summary>
        /// Before updating player bullets, fire timers need updating
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < GameConstants.MaxPlayers; ++i)
            {
                // Timers keep dropping below zero while idle; Add only tests for greater than
                // zero, so the size of the negative value does not matter.
                this.fireTimers[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Bullets are collected and removed after the loop because removing from this.bullets
            // while enumerating it would throw.
            this.toRemove.Clear();

            foreach (Sprite s in this.bullets)
            {
                #region Bullet checks
                // The flag stops one bullet being queued twice when it meets several targets in
                // one frame, though every target still handles its own hit.
                bool hasAlreadyInvalidated = false;
                s.Update(gameTime, clientRect);

                this.AddBulletTrail(s);

                if (s.HasReachedBounds(this.clientRect))
                {
                    if (!hasAlreadyInvalidated)
                        this.toRemove.Add(s);
                    ((Game1)this.theGame).SoundManager.PlaySmallExplosionSound();

                    // Make sure we don't handle cases where it has collided with 2
                    // or more UFOs...
                    hasAlreadyInvalidated = true;
                }

                // If using bases - check if first player bullet has hit any part of a base and remove it if so.
                if (this.gameLevelManager.Bases != null)
                {
                    // Rockets go through bases; only other shots are stopped and queued for
                    // removal.
                    if (this.gameLevelManager.Bases.HasPlayerBulletHitBase(s) && !this.gameLevelManager.PowerupManager.IsRocketsPowerup(s.NumID))
                    {
                        if (!hasAlreadyInvalidated)
                            this.toRemove.Add(s);
                        ((Game1)this.theGame).SoundManager.PlaySmallExplosionSound();
                        hasAlreadyInvalidated = true;
                    }
                }

                // If in DumDum mode - see if UFO had been shot
                if (this.gameLevelManager.UFO != null)
                {
                    if (this.gameLevelManager.UFO.HasBulletHitUfo(s))
                    {
                        if (!hasAlreadyInvalidated)
                            this.toRemove.Add(s);
                        hasAlreadyInvalidated = true;
                        // The UFO hit is credited to the shooter even if the bullet was already
                        // queued by an earlier check.
                        this.gameLevelManager.UFO.HandleBulletCollision(s.NumID);
                    }
                }

                // Check for power up bullet collision
                if (this.gameLevelManager.PowerUpBalls != null)
                {
                    if (this.gameLevelManager.PowerUpBalls.CheckAndHandleBulletCollision(s))
                    {
                        if (!hasAlreadyInvalidated)
                            this.toRemove.Add(s);
                        hasAlreadyInvalidated = true;
                    }
                }

                // If Dive Bombers are being used, check
                // go down the dive bombers until we find one that was collided
                if (this.gameLevelManager.DiveBombers != null)
                {
                    InvaderSprite collided;
                    collided = this.gameLevelManager.DiveBombers.HasBulletHitDiveBomber(s);
                    if (collided != null)
                    {
                        if (!hasAlreadyInvalidated)
                            this.toRemove.Add(s);
                        hasAlreadyInvalidated = true;
                        this.gameLevelManager.DiveBombers.HandleBulletCollision(collided, s.NumID);
                    }
                }
                #endregion
            }
            
            foreach (AutomatedSprite bullet in this.toRemove)
            {
                // RemoveFromScreen also adds a small explosion, so every removed bullet shows one.
                this.RemoveFromScreen(bullet);
            }
        }

        /// <summary>
        /// For rockets, we want 4 hits per ship.
        /// </summary>
        Dictionary<AutomatedSprite, int> mapBulletToNumHit = new Dictionary<AutomatedSprite, int>(20);

        private void AddToDictionary(Dictionary<Sprite, int> dict, Sprite key)
        {
            if (!dict.ContainsKey(key))
            {
                dict[key] = 1;
            }
        }

        /// <summary>
        /// Random number of getting bullet trails.
        /// </summary>
        private Random rnd = new Random();

        protected void AddBulletTrail(Sprite bullet)
        {
            Vector2 pos = bullet.Position;

            switch (((Game1)theGame).GameplayStateManager.CurrentLevelType)
            {
                case GameplayStateManager.EnumLevelType.LevelNormal:
                    if (this.gameLevelManager.PowerupManager.IsMultiBulletsPowerup(bullet.NumID))
                        gameLevelManager.Trails.AddMultiBulletTrail(pos, 0.51f, "p bullet trail", bulletTrailBlueTexture, 489, 258);
                    else if (this.gameLevelManager.PowerupManager.IsRocketsPowerup(bullet.NumID))
                    {
                        // Moves the trail 4 pixels right so it lines up with the rocket sprite,
                        // which is not centred on its position.
                        pos.X = pos.X + 5 - 1;  // Rocket is not quite in center
                        gameLevelManager.Trails.AddRocketBulletTrail(pos, 0.51f, "p bullet trail", bulletTrailRedTexture, 847, 53);
                    }
                    else
                        gameLevelManager.Trails.AddNormalBulletTrail(pos, 0.51f, "p bullet trail", bulletTrailWhiteTexture, 850, 53);
                    break;

                case GameplayStateManager.EnumLevelType.LevelBonusUFO:
                    gameLevelManager.Trails.AddMultiBulletTrail(pos, 0.51f, "p bullet trail", bulletTrailBlueTexture, 489, 258);
                    break;

                default:
                    // Other level types get a random trail colour on every frame, so a trail
                    // flickers between colours.
                    Point origin = this.GetRandomBulletTrailOrigin();
                    gameLevelManager.Trails.AddRandomBulletTrail(pos, 0.51f, "p bullet trail", bulletTrailWhiteTexture, origin.X, origin.Y);
                    break;
            }

        }


    }
}
