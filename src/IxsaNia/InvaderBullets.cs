/*
 * Manages the bullets dropped by invaders: it supplies the base class with their sprite frames,
 * speed and limits, and each frame moves them and resolves hits against the screen edges, players,
 * player bullets, bases and the UFO. While the bouncing-bullets powerup is active, a downward
 * bullet that hits the floor, a player, a player bullet or a base is sent back upward instead of
 * being removed. Upward bullets leave a trail, and GetCollidedBullet counts their invader hits to
 * award bounce bonuses. Removals are collected in dictionaries during the loop and applied once it
 * ends, and RemoveFromScreen clears a bullet's hit count and spawns a small explosion before
 * handing it to the base class.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    public class InvaderBullets : Bullets
    {
        /// <summary>
        /// Static, so every instance shares one generator. It drives the per-shot choice of sprite
        /// frame and texture.
        /// </summary>
        private static System.Random rnd = new System.Random();

        /// <summary>
        /// LoadContent assigns the same loaded sheet to all three fields. Being static, they are
        /// shared by every instance.
        /// </summary>
        private static Texture2D bulletTexture;
        private static Texture2D bulletTexture2;
        private static Texture2D bulletTrailOrangeTexture;

        /// <summary>
        /// Added to the bullet position when its explosion is spawned. For example, a bullet at
        /// (100, 300) explodes at (90, 276).
        /// </summary>
        private Vector2 explosionOffset = new Vector2(-10, -24);
        /// <summary>
        /// Passed to SmallExplosions.Add as the explosion's animation speed.
        /// </summary>
        private int explosionAnimateSpeed = 8;

        /// <summary>
        /// Exclusive upper bound for rnd.Next. Draws of 0..499 out of 0..999 fall under
        /// bullet1Probability, so each variant is picked about half the time.
        /// </summary>
        private int maxRand = 1000;
        // probability that it'll choose bullet1 is bullet1Probability/maxRand
        private int bullet1Probability = 500;

        /// <summary>
        /// Used as a set, and the value is always 1. AddToDictionary ignores keys already present,
        /// so a bullet hit by several things in one frame is removed only once.
        /// </summary>
        private Dictionary<AutomatedSprite, int> toRemove = new Dictionary<AutomatedSprite, int>(20);
        /// <summary>
        /// Player bullets destroyed by an invader bullet this frame. They are removed through
        /// PlayerBullets once the main loop ends.
        /// </summary>
        private Dictionary<AutomatedSprite, int> playerBulletsToRemove = new Dictionary<AutomatedSprite, int>(20);
        /// <summary>
        /// Invader hits per bullet. The count resets to 0 after a bonus is awarded at 4 hits, and
        /// the entry is dropped in RemoveFromScreen.
        /// </summary>
        private Dictionary<AutomatedSprite, int> mapInvaderBulletToNumHit = new Dictionary<AutomatedSprite, int>(20);


        public InvaderBullets(Rectangle clientRect, Microsoft.Xna.Framework.Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
        }

        /// <summary>
        /// Inserts the key with value 1 only if it is absent, giving set-like behaviour without a
        /// separate HashSet.
        /// </summary>
        private void AddToDictionary(Dictionary<AutomatedSprite, int> dict, AutomatedSprite key)
        {
            if (!dict.ContainsKey(key))
            {
                dict[key] = 1;
            }
        }

        /// <summary>
        /// Returns 0 for a bullet that has never hit an invader or whose entry was cleared on
        /// removal.
        /// </summary>
        public int GetNumTimesBulletHitInvader(AutomatedSprite bullet)
        {
            if (!mapInvaderBulletToNumHit.ContainsKey(bullet))
            {
                return 0;
            }
            else
            {
                return mapInvaderBulletToNumHit[bullet];
            }
        }

        /// <summary>
        /// Wraps the base hit test with hit counting. The first hit stores 1, and each later hit
        /// adds one. On reaching 4, a bounce bonus is shown above the bullet, credited to
        /// bullet.NumID, and the count drops to 0. Tracing hits 1, 2, 3, 4 gives one bonus on the
        /// fourth, and a fifth hit counts as 1 again. The count is kept for any bullet the base
        /// reports, whatever its direction.
        /// </summary>
        public override AutomatedSprite GetCollidedBullet(Sprite enemy)
        {
            AutomatedSprite bullet = base.GetCollidedBullet(enemy);

            // A miss needs no bookkeeping, so null passes straight back to the caller.
            if (bullet == null) return null;

            // update number of times bullet has hit invader
            if (mapInvaderBulletToNumHit.ContainsKey(bullet))
            {
                mapInvaderBulletToNumHit[bullet]++;

                if (mapInvaderBulletToNumHit[bullet] >= 4)
                {
                    gameLevelManager.FloatingScores.AddBounceBonus(
                                                   bullet.Position + new Vector2(20, -50),
                                                   bullet.Position + new Vector2(30, -20),
                                                   bullet.NumID);

                    mapInvaderBulletToNumHit[bullet] = 0;
                }
            }
            else
            {
                mapInvaderBulletToNumHit[bullet] = 1;
            }


            return bullet;
        }

        public override int PoolCapacity
        {
            get
            {
                // Returns a shared constant, so every InvaderBullets pool reserves the same number
                // of sprites.
                return PoolConstants.invaderBulletsCapacity; // enough bullets for 20 players to have 2 bullets each and enough to last a while
            }
        }

        public override int AnimateSpeed
        {
            get
            {
                // A fixed animation speed for the two-frame bullet, independent of the level.
                return 32;
            }
        }

        public override Vector2 Speed(int playerIndex)
        {
            // Motion is purely vertical, and speed comes from GameplayStateManager at call time.
            // Positive Y moves down the screen in XNA coordinates.
            return new Vector2(0, gameLevelManager.GameplayStateManager.GetBulletSpeed());
        }

        public override Point SpriteDimensions(int playerIndex)
        {
            // The frame size. Its 13-pixel height matches the 13-pixel row step between the two
            // origins in BulletOrigin.
            return new Point(8, 13);
        }

        /// <summary>
        /// Two frames laid side by side in one row, which the base class animates at AnimateSpeed.
        /// </summary>
        public override Point SpriteSheetDimensions
        {
            get
            {
                return new Point(2, 1); // frame horizontal and vertical
            }
        }

        public override int CollisionOffset
        {
            get
            {
                return 1;
            }
        }

        public override Point BulletOrigin(int playerIndex)
        {
            // Picks one of two source rows on the sheet, (844, 0) or (844, 13), with the odds set
            // by bullet1Probability. This draw is independent of the one in BulletTexture.
            if (rnd.Next(maxRand) < bullet1Probability)
            {
                return new Point(844, 0);
            }
            else
            {
                return new Point(844, 13);
            }
        }

        public override Texture2D BulletTexture(int playerIndex)
        {
            // Makes its own random draw. After LoadContent both fields hold the same texture, so
            // the branch taken does not change which image is used.
            if (rnd.Next(maxRand) < bullet1Probability)
            {
                return InvaderBullets.bulletTexture;
            }
            else
            {
                return InvaderBullets.bulletTexture2;
            }
        }

        public override int MaxActiveBullets(int playerIndex)
        {
            return gameLevelManager.GameplayStateManager.GetMaxBullets();
        }

        public override void LoadContent()
        {
            // Loads one sheet and aliases it into all three static texture fields. The trail code
            // in Update also draws from it.
            InvaderBullets.bulletTrailOrangeTexture = theGame.Content.Load<Texture2D>(@"images\bigTexture1");

            InvaderBullets.bulletTexture = InvaderBullets.bulletTrailOrangeTexture;

            InvaderBullets.bulletTexture2 = InvaderBullets.bulletTrailOrangeTexture;
        }

        /// <summary>
        /// Bounces only a bullet that is not already moving up. This stops an upward bullet that
        /// touches a base or player again from being flipped back down. Multiplying by -4 reverses
        /// it and makes it faster, so (0, 3) becomes (0, -12).
        /// </summary>
        private void BounceBullet(AutomatedSprite bullet)
        {
            if (bullet.Speed.Y < 0)
            {
                return;
            }

            bullet.Speed *= -4.0f;

            ((Game1)theGame).SoundManager.PlayBouncingBulletSound();
        }

        /// <summary>
        /// Reapplies the current gameplay bullet speed to downward bullets only. Bounced bullets
        /// keep their faster upward speed.
        /// </summary>
        public void UpdateBulletsSpeed()
        {
            foreach (AutomatedSprite bullet in bullets)
            {
                if (bullet.Speed.Y > 0)
                {
                    // don't want to adjust bullets going up because they belong to player
                    bullet.Speed = new Vector2(0, gameLevelManager.GameplayStateManager.GetBulletSpeed());
                }
            }
        }

        /// <summary>
        /// Per-frame step. It moves every invader bullet, runs all collision checks, and then
        /// applies the queued removals to both bullet pools.
        /// </summary>
        public void Update(GameTime gameTime, Players players)
        {
            // Holds the player bullet list so each invader bullet can be tested against every
            // player bullet.
            List<AutomatedSprite> playerBullets = gameLevelManager.PlayerBullets.BulletList;

            // Both removal sets are cleared each frame, so they only ever hold this frame's hits.
            this.toRemove.Clear();
            this.playerBulletsToRemove.Clear();


            PlayerSprite player;

            foreach (AutomatedSprite bullet in this.bullets)
            {
                // Moves the bullet first, so all of the following checks use its new position.
                bullet.Update(gameTime, this.clientRect);

                // Only bounced bullets move upward, and each of them adds a trail segment every
                // frame.
                if (bullet.Speed.Y < 0)
                {
                    // create bouncing bullet trail
                    gameLevelManager.Trails.AddBounceBulletTrail(
                                            bullet.Position + new Vector2(2, 0),
                                            0.51f,
                                            "bounce trail",
                                            bulletTrailOrangeTexture,
                                            860,
                                            24);
                }
                

                // check for collision with the edges of the client area (remove from screen)

                if (bullet.HasReachedBounds(clientRect))
                {
                    // When bouncing is active, a downward bullet at the bounds bounces off the
                    // floor. A bullet reaching the bounds while moving up, or any bullet without
                    // the powerup, explodes and is queued for removal.
                    if ((gameLevelManager.PowerupManager.CurrentPowerupType ==
                        PowerUpDownManager.PowerupTypes.BouncingBullets) &&
                        (bullet.Speed.Y > 0))
                    {
                        BounceBullet(bullet);
                    }
                    else
                    {
                        ((Game1)theGame).SoundManager.PlaySmallExplosionSound();

                        this.AddToDictionary(toRemove, bullet);
                    }
                }


                // Player, player-bullet, base and UFO checks run only in the InGame state. In
                // other states bullets just move and are removed or bounced at the edges.
                if (gameLevelManager.CurrentGameState == GameLevelManager.GameState.InGame)
                {

                    // check for bullet-player collision
                    player = players.GetPlayerCollidedWithSprite(bullet);

                    // An invincible player is passed through without effect.
                    if (player != null && !player.IsInvincible)
                    {
                        if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.BouncingBullets)
                        {
                            // With bouncing active, the hit player gets a rumble and the bullet
                            // bounces, but the ping pong bonus goes to
                            // PowerupManager.BounceBulletPlayerIndex rather than to the player who
                            // was hit.
                            gameLevelManager.Rumblers.AddRumbleInvaderBulletBounce((PlayerIndex)player.NumID);

                            // award the player a ping pong bonus
                            gameLevelManager.FloatingScores.AddPingPongBonus(
                                                            bullet.Position + new Vector2(20, -50),
                                                            bullet.Position + new Vector2(30, -20),
                                                            gameLevelManager.PowerupManager.BounceBulletPlayerIndex
                                                            );


                            BounceBullet(bullet);
                        }
                        else
                        {
                            // The bullet is queued before the player's collision is handled.
                            // Removal itself is applied only after the loop.
                            this.AddToDictionary(toRemove, bullet);

                            players.HandleCollision(player);
                        }
                        
                        
                    }

                    // check for player bullet-invader bullet collision
                    foreach (AutomatedSprite playerBullet in playerBullets)
                    {
                        // Every player bullet is tested, so one invader bullet can meet several in
                        // the same frame.
                        if (bullet.HasCollided(playerBullet))
                        {
                            if (gameLevelManager.PowerupManager.CurrentPowerupType ==
                                PowerUpDownManager.PowerupTypes.BouncingBullets)
                            {
                                // With bouncing active, the player bullet survives and no bonus or
                                // particles are produced.
                                BounceBullet(bullet);
                            }
                            else
                            {
                                // award the player a sharp shooter bonus
                                gameLevelManager.FloatingScores.AddSharpShooterBonus(
                                                                bullet.Position + new Vector2(20, -50),
                                                                bullet.Position + new Vector2(30, -20),
                                                                playerBullet.NumID);

                                // Both bullets are queued for removal, and the sharp shooter bonus
                                // is credited to playerBullet.NumID.
                                this.AddToDictionary(toRemove, bullet);

                                ((Game1)theGame).SoundManager.PlayBulletHitSound();

                                this.AddToDictionary(playerBulletsToRemove, playerBullet);

                                // show split bonus particles
                                gameLevelManager.ParticlesManager.AddSplitBonusParticles(bullet.Position);
                            }
                        }
                    }

                    // check for collision with bases
                    if (gameLevelManager.Bases.HasInvaderBulletHitBase(bullet))
                    {
                        // A base hit bounces the bullet while bouncing is active; otherwise the
                        // bullet explodes and is queued.
                        if (gameLevelManager.PowerupManager.CurrentPowerupType ==
                            PowerUpDownManager.PowerupTypes.BouncingBullets)
                        {
                            BounceBullet(bullet);
                        }
                        else
                        {
                            ((Game1)theGame).SoundManager.PlaySmallExplosionSound();
                            this.AddToDictionary(toRemove, bullet);
                        }
                    }

                    // check for collision with ufo
                    if (gameLevelManager.UFO.HasBulletHitUfo(bullet))
                    {
                        // A UFO hit removes the bullet whether or not bouncing is active. The hit
                        // is credited to bullet.NumID.
                        this.AddToDictionary(toRemove, bullet);

                        gameLevelManager.UFO.HandleBulletCollision(bullet.NumID);
                    }
                }
            }

            // remove dead bullets
            foreach (KeyValuePair<AutomatedSprite, int> kvp in this.toRemove)
            {
                // Goes through the override, so every removed bullet spawns an explosion and loses
                // its hit count.
                this.RemoveFromScreen(kvp.Key);
            }

            // remove bullets that caused collision
            foreach (KeyValuePair<AutomatedSprite, int> kvp in this.playerBulletsToRemove)
            {
                // Player bullets are handed back to their own pool rather than to this one.
                gameLevelManager.PlayerBullets.Remove(kvp.Key);
            }

        }

        /// <summary>
        /// Dropping the hit count first means a pooled bullet reused later starts counting from 0.
        /// The explosion is drawn at the offset position with the next SmallExplosions layer depth.
        /// </summary>
        public override void RemoveFromScreen(AutomatedSprite bullet)
        {
            mapInvaderBulletToNumHit.Remove(bullet);

            gameLevelManager.SmallExplosions.Add(bullet.Position + explosionOffset,
                                                 SmallExplosions.NextLayerDepth,
                                                 explosionAnimateSpeed, "Invader Explosion");

            base.RemoveFromScreen(bullet);
        }

    }
}
