/*
 * Drives the single UFO that crosses the top of the play area, held as one AutomatedSprite with
 * all its state kept in this object. On normal levels it waits a random number of seconds, crosses
 * horizontally with a few random reversals, and drops power-up balls on a timer; leaving the
 * screen ends the UFO blaster chain. On the UFO bonus level it relaunches at once, half the time
 * along a three-point quadratic Bezier path, and drops balls at an interval that shrinks over
 * time. LoadContent must run before Update or Draw, and callers check HasBulletHitUfo before
 * calling HandleBulletCollision.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace IxsaNia
{

    public class UFO
    {
        // Usual stuff                
        const int ufoWidth = 123;
        const int ufoHeight = 43;
        const int ufoAnimateSpeed = 50;

        // ufo speed related
        const float minUfoXspeed = 250f;
        const float maxUfoXspeed = 440f;
        const int maxDirectionChanges = 6;
        const int minDirectionDistance = 300;

        /// <summary>
        /// Starts at zero; the sprite's real velocity is set each time the UFO launches.
        /// </summary>
        Vector2 ufoSpeedVector = Vector2.Zero; // X speed set @ handler

        /// <summary>
        /// A magnitude when a pass starts. After a reversal it carries the sign of the new
        /// direction.
        /// </summary>
        float ufoXspeed = 300f;

        // delays
        int maxDelaySecs = 10;
        int minDelaySecs = 2;
        const int minPowerUpDelaySecs = 2;
        const int maxPowerUpDelaySecs = 5;

        const int maxBonusDelaySecs = 1;
        const int minBonusDelaySecs = 1;

        // where the explosion happens after player destroys ufo
        Vector2 smallExplosionOffset = new Vector2(50f, 0);

        /// <summary>
        /// Only stores references. The sprite and its start height are created in LoadContent.
        /// </summary>
        public UFO(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;
        }

        /// <summary>
        /// Delegates to the sprite without checking isActive, which is why HandleBulletCollision
        /// moves a destroyed UFO off-screen.
        /// </summary>
        public bool HasBulletHitUfo(Sprite bullet)
        {
            return ufo.HasCollided(bullet);
        }

        public void HandleBulletCollision(int playerIndex)
        {
            theGame.SoundManager.StopUfoSound();

            // Stats are counted only on the bonus invaders level or when the game type is not
            // Normal.
            if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders ||
                theGame.GameplayStateManager.CurrentGameType != GameplayStateManager.EnumGameType.Normal)
            {
                theGame.Stats.IncUfos(playerIndex);
                theGame.Stats.IncNumHit(playerIndex); // Number of shots that successfully hit UFO
            }

            // UFO Blaster Bonus Chain!
            gameLevelManager.FloatingScores.IncUfoBlasterChain(playerIndex);

            // Particles start at the sprite's centre: its position plus half its width and half
            // its height.
            gameLevelManager.ParticlesManager.AddUFOParticles(
                new Vector2(ufo.Position.X + ufo.Width / 2f, ufo.Position.Y + ufo.Height / 2f));

            gameLevelManager.FloatingScores.AddUfoBonus(
                ufo.Position + new Vector2(20, 20),
                ufo.Position + new Vector2(30, 40),
                playerIndex);

            // The shockwave takes GPU-space coordinates, so the sprite's middle is converted with
            // ScreenToGPU first.
            gameLevelManager.ShaderShockwave.Start(theGame.ScreenToGPU(ufo.Middle));

            ufo.Position = new Vector2(-100, -100); // current position is invalid, so we changed it here
            // With isActive false, the next normal-level Update finds delay still at 0 and draws a
            // new wait, while on the bonus level the next Update relaunches straight away. The
            // blaster chain is not reset here, so consecutive kills keep building it.
            isActive = false; // we don't show the ufo anymore...
        }

        public void LoadContent()
        {
            // The texture field is static, so every UFO instance shares the loaded texture.
            ufoTexture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");

            // Every pass starts at this height, 42 px below the top of clientRect.
            yPos = clientRect.Y + yOffset;

            ufo = new AutomatedSprite(ufoTexture, Vector2.Zero,
                new Point(ufoWidth, ufoHeight), // dim of res ufo sprite              
                4, new Point(0, 0), new Point(4, 6), // animates in the positions indicated by the Points static[from, to]
                ufoSpeedVector, ufoAnimateSpeed, @"", 0); // ufoAnimateSpeed = millisecs. Speed = px/pix/millisecs
            ufo.LayerDepth = SpriteConstants.ufoLayerDepth;
            ufo.origin.X = SpriteOrigins.ox_ufo;
            ufo.origin.Y = SpriteOrigins.oy_ufo;

            // Random.Next excludes its upper bound, so the idle wait is a whole number of seconds:
            // 2 to 4 on the bonus invaders level and 2 to 9 otherwise.
            if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders )
            {
                minDelaySecs = 2;
                maxDelaySecs = 5;
            }
            else
            {
                maxDelaySecs = 10;
                minDelaySecs = 2;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isActive)
            {
                ufo.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// The UFO bonus level uses its own update path. Every other level type uses the normal
        /// one.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO)
            {
                UpdateUfoBonusLevel(gameTime);
                return;
            }

            UpdateNormalLevel(gameTime);
        }

        void UpdateNormalLevel(GameTime gameTime)
        {
            double elapsedSecs = gameTime.ElapsedGameTime.TotalSeconds;
            if (!isActive)
            {
                // A delay of 0 means no wait is pending. A new wait is drawn here and counted down
                // from the next frame on. When it runs out it is set back to 0, so the next idle
                // spell draws a fresh wait.
                if (delay == 0)
                {
                    delay = rnd.Next(minDelaySecs, maxDelaySecs);
                }
                else
                {
                    delay -= (float)elapsedSecs;
                    if (delay <= 0)
                    {
                        delay = 0;
                        theGame.SoundManager.StartUfoSound();
                        isActive = true;
                        InitDirection();
                        InitPowerUp(); // we determine a delay then we're going to launch a power up
                    }
                }
            }
            else
            {
                // Reversals happen whenever the UFO is active, but power-up launches stop once the
                // game is over or the level is moving on.
                ChangeDirectionMaybe(gameTime);
                if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.GameOver && gameLevelManager.CurrentGameState != GameLevelManager.GameState.NextLevel)
                {
                    LaunchPowerupMaybe(gameTime);
                }

                ufo.Update(gameTime, clientRect); 
                // Escaping ends the pass: the sound stops, the UFO goes idle, and the blaster
                // chains reset.
                if (ufo.IsOutOfBounds(clientRect))
                {
                    theGame.SoundManager.StopUfoSound();
                    isActive = false;
                    // Ufo Chain Ends
                    gameLevelManager.FloatingScores.ResetUfoBlasterChains();
                }
            }
        }

        void UpdateUfoBonusLevel(GameTime gameTime)
        {
            // There is no idle wait on this level. A new pass starts on the first Update after the
            // last one ended.
            if (!isActive)
            {
                theGame.SoundManager.StartUfoSound();
                isActive = true;
                InitDirectionBonus();
                InitPowerUpBonus(); // we determine a delay then we're going to launch a power up
            }

            ChangeDirectionMaybeBonus(gameTime);
            LaunchPowerupMaybeBonus(gameTime);

            ufo.Update(gameTime, clientRect);
            
            // A Bezier pass also ends when its controller reports Finished, even if the sprite is
            // still inside the bounds. A straight pass ends only by leaving.
            if (ufo.IsOutOfBounds(clientRect) ||
                (ufo.MoveController != null && ufo.MoveController.Finished))
            {
                theGame.SoundManager.StopUfoSound();
                isActive = false;
                gameLevelManager.FloatingScores.ResetUfoBlasterChains();
            }           
        }

        void ChangeDirectionMaybe(GameTime gameTime)
        {
            // numDirectionChangesToMake is 0 to 5. Each frame has a 3 in 500 chance of a reversal,
            // and only once the UFO is more than 300 px from where it started or last reversed;
            // starting at x=0, no reversal can happen before x passes 300.
            if (numDirectionChangesToMake > numDirectionChangesMade)
            {
                if (rnd.Next(500) < 3 && Math.Abs(lastDirectionChangeX - ufo.Position.X) > minDirectionDistance)
                {
                    if (moveDirection == MoveDirection.LeftToRight)
                    {
                        moveDirection = MoveDirection.RightToLeft;
                    }
                    else 
                    {
                        moveDirection = MoveDirection.LeftToRight;
                    }

                    // The new speed is a whole number from the game state's range, upper bound
                    // excluded, and is negated when the UFO now moves right to left.
                    ufoXspeed = rnd.Next(theGame.GameplayStateManager.GetMinUfoSpeed(), theGame.GameplayStateManager.GetMaxUfoSpeed());
                    if (moveDirection == MoveDirection.RightToLeft)
                    {
                        ufoXspeed *= -1;
                    }

                    // A sprite that holds a move controller is steered through the controller's
                    // speed. Otherwise its velocity vector is replaced.
                    if (ufo.MoveController != null)
                    {
                        ufo.MoveController.Speed = ufoXspeed;
                    }
                    else
                    {
                        ufo.Speed = new Vector2(ufoXspeed, 0);
                    }

                    numDirectionChangesMade++;
                    lastDirectionChangeX = ufo.Position.X;
                }
            }
        }

        void ChangeDirectionMaybeBonus(GameTime gameTime)
        {
            if (numDirectionChangesToMake > numDirectionChangesMade)
            {
                // Same odds, limits and count as the normal level, but a sprite on a Bezier path
                // gets a new path instead of a new speed.
                if (rnd.Next(500) < 3 && Math.Abs(lastDirectionChangeX - ufo.Position.X) > minDirectionDistance)
                {
                    if (moveDirection == MoveDirection.LeftToRight)
                    {
                        moveDirection = MoveDirection.RightToLeft;
                    }
                    else
                    {
                        moveDirection = MoveDirection.LeftToRight;
                    }

                    ufoXspeed = rnd.Next(theGame.GameplayStateManager.GetMinUfoSpeed(), theGame.GameplayStateManager.GetMaxUfoSpeed());
                    if (moveDirection == MoveDirection.RightToLeft)
                    {
                        ufoXspeed *= -1;
                    }

                    if (ufo.MoveController != null)
                    {
                        // Clears the controller's waypoints so the new path replaces the old one.
                        ufo.MoveController.Init();

                        // waypoints
                        if (moveDirection == MoveDirection.LeftToRight)
                        {
                            Vector2 p0 = ufo.Position;
                            // With a clientRect Top of 0 and Right of 1280, a UFO at (400, 300)
                            // gets p1 = (840, 150) and p2 = (1296, -16), so it arcs up and out
                            // past the top-right corner.
                            Vector2 p1 = new Vector2(p0.X + (clientRect.Right - p0.X) / 2f, p0.Y - (p0.Y - clientRect.Top) / 2f);
                            Vector2 p2 = new Vector2(clientRect.Right + 16, clientRect.Top - 16);
                            ufo.MoveController.AddWayPoint(p0);
                            ufo.MoveController.AddWayPoint(p1);
                            ufo.MoveController.AddWayPoint(p2);
                        }
                        else
                        {
                            Vector2 p0 = ufo.Position;
                            Vector2 p1 = new Vector2(p0.X - (p0.X - clientRect.Left) / 2f, p0.Y - (p0.Y - clientRect.Top) / 2f);
                            // The end point sits a full sprite width plus 16 px beyond the left
                            // edge, so the sprite is entirely off-screen when the path finishes.
                            Vector2 p2 = new Vector2(clientRect.Left - ufo.Width - 16, clientRect.Top - 16);
                            ufo.MoveController.AddWayPoint(p0);
                            ufo.MoveController.AddWayPoint(p1);
                            ufo.MoveController.AddWayPoint(p2);
                        }

                        // The controller takes a magnitude; the direction comes from the order of
                        // the waypoints.
                        ufo.MoveController.Speed = Math.Abs(ufoXspeed);
                    }
                    else
                    {
                        ufo.Speed = new Vector2(ufoXspeed, 0);
                    }

                    numDirectionChangesMade++;
                    lastDirectionChangeX = ufo.Position.X;
                }
            }
        }

        protected void InitPowerUp()
        {
            // A whole number of seconds from the game state's range, upper bound excluded.
            delayPowerUp = rnd.Next(theGame.GameplayStateManager.GetMinUfoPowerupDelay(), theGame.GameplayStateManager.GetMaxUfoPowerupDelay());
        }

        protected void InitPowerUpBonus()
        {
            // Uses the current, possibly shrunk, interval rather than
            // initBonusPowerupDelayDefault.
            bonusPowerUpDelay = initBonusPowerupDelay;
        }

        protected void LaunchPowerupMaybe(GameTime gameTime)
        {
            // if powerups are not on-> no delays -> ufo powerups on level start (?!)
            if (!theGame.Options.IsPowerupsOn && 
                theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Normal)
            {
                // Returning here also stops the countdown, so nothing is pending while power-ups
                // are off in a normal game.
                return;
            }

            double elapsedSecs = gameTime.ElapsedGameTime.TotalSeconds;
            // The countdown keeps running while the UFO is partly off-screen, but a ball drops
            // only once the UFO is fully inside. A wait that ran out while it was entering is paid
            // out on the first fully visible frame.
            delayPowerUp -= (float)elapsedSecs;

            //allow minimum ufo width to be visible
            if (!ufo.IsFullyInBounds(clientRect))
            {
                return; // pw up is in the air
            }

            if (delayPowerUp <= 0)
            {
                // The timer is re-armed before the ball is added, so a single expiry drops exactly
                // one ball.
                InitPowerUp();

                // The drop point is the bottom centre of the sprite.
                Vector2 pos = new Vector2(ufo.Position.X + ufo.Width / 2f, ufo.Position.Y + ufo.Height);
                gameLevelManager.PowerUpBalls.AddPowerupBall(pos);
            }
        }

        protected void LaunchPowerupMaybeBonus(GameTime gameTime)
        {
            double elapsedSecs = gameTime.ElapsedGameTime.TotalSeconds;
            // The early return below also skips the difficulty ramp, so the ramp's timer advances
            // only while the UFO is fully inside.
            bonusPowerUpDelay -= (float)elapsedSecs;

            //allow minimum ufo width to be visible
            if (!ufo.IsFullyInBounds(clientRect))
            {
                return; // pw up is in the air
            }

            if (bonusPowerUpDelay <= 0)
            {
                InitPowerUpBonus();

                Vector2 pos = new Vector2(ufo.Position.X + ufo.Width / 2f, ufo.Position.Y + ufo.Height);
                gameLevelManager.PowerUpBalls.AddPowerupBall(pos);

                // sound
                theGame.SoundManager.PlayPlasmaBallEmittedSound();
            }

            //adds a little increased difficulty for the bonus level
            decrementDelay -= (float)elapsedSecs;
            // Every 10 s of counted time the interval falls by 0.25 s, with a floor of 0.5 s.
            // Starting from 2.0 it reaches 0.5 after six steps, about 60 s, and each new value
            // applies from the next InitPowerUpBonus.
            if (decrementDelay <= 0)
            {
                decrementDelay = decrementBonusPowerupDelayEvery;
                initBonusPowerupDelay -= decrementAmount;
                if (initBonusPowerupDelay < minBonusPowerUpDelaySecs)
                {
                    initBonusPowerupDelay = minBonusPowerUpDelaySecs;
                }
            }
        }

        protected void InitDirection()
        {
            ufoXspeed = rnd.Next(theGame.GameplayStateManager.GetMinUfoSpeed(), theGame.GameplayStateManager.GetMaxUfoSpeed());

            // Each direction is picked about half the time.
            if (rnd.Next(100) < 50)
            {
                moveDirection = MoveDirection.LeftToRight;
            }
            else
            {
                moveDirection = MoveDirection.RightToLeft;
            }

            // Random.Next(6) gives 0 to 5 reversals for this pass.
            numDirectionChangesToMake = rnd.Next(maxDirectionChanges);
            numDirectionChangesMade = 0; // will increase everytime the ufo changes direction, hence direction changes are done

            if (moveDirection == MoveDirection.LeftToRight)
            {
                // A left-to-right pass starts one sprite width beyond the left edge. A
                // right-to-left pass starts 8 px inside the right edge.
                ufo.Position = new Vector2(clientRect.X - ufo.Width, yPos);
                ufo.Speed = new Vector2(ufoXspeed, 0);
            }
            else
            {
                ufo.Position = new Vector2(clientRect.Right - 8, yPos);
                ufo.Speed = new Vector2(-ufoXspeed, 0);
            }

            lastDirectionChangeX = ufo.Position.X; // initial X Position // we don't allow direc changes too close to this val.           
        }

        protected void InitDirectionBonus()
        {
            // Resets the shared controller before this pass's waypoints are added.
            mc.Init();
            Vector2 p0, p1, p2;
            // For a 1280x720 clientRect, p1 lands 320 to 959 px in from the start side and 240 to
            // 674 px below yPos, because Random.Next excludes the upper bounds 960 and 675.
            int deltaY1 = clientRect.Height / 3;
            int deltaY2 = clientRect.Height - clientRect.Height / 16;

            int deltaX1 = clientRect.Width / 4;
            int deltaX2 = deltaX1 * 3;

            bool isHybrid;
            // About half of all passes follow a curve that dips into the play area and comes back
            // up to yPos on the far side.
            if (rnd.Next(100) < 50)
            {
                isHybrid = true;
            }
            else
            {
                isHybrid = false;
            }
            ufoXspeed = rnd.Next(theGame.GameplayStateManager.GetMinUfoSpeed(), theGame.GameplayStateManager.GetMaxUfoSpeed());

            if (rnd.Next(100) < 50)
            {
                moveDirection = MoveDirection.LeftToRight;
            }
            else
            {
                moveDirection = MoveDirection.RightToLeft;
            }

            numDirectionChangesToMake = rnd.Next(maxDirectionChanges);
            numDirectionChangesMade = 0; // will increase everytime the ufo changes direction, hence direction changes are done

            if (isHybrid)
            {
                if (moveDirection == MoveDirection.LeftToRight)
                {
                    p0 = new Vector2(clientRect.X - ufo.Width - 16, yPos);
                    p1 = new Vector2(clientRect.X + rnd.Next(deltaX1, deltaX2), yPos + rnd.Next(deltaY1, deltaY2));
                    p2 = new Vector2(clientRect.Right + 16, yPos);

                    mc.AddWayPoint(p0);
                    mc.AddWayPoint(p1);
                    mc.AddWayPoint(p2);
                    ufo.Position = p0;
                    // Curved passes move at 1.5 times the picked speed.
                    mc.Speed = ufoXspeed * 1.5f;

                    ufo.MoveController = mc;
                }
                else
                {
                    p0 = new Vector2(clientRect.Right - 16, yPos);
                    p1 = new Vector2(clientRect.Right - rnd.Next(deltaX1, deltaX2), yPos + rnd.Next(deltaY1, deltaY2));
                    p2 = new Vector2(clientRect.Left - 16 - ufo.Width, yPos);

                    mc.AddWayPoint(p0);
                    mc.AddWayPoint(p1);
                    mc.AddWayPoint(p2);
                    ufo.Position = p0;
                    mc.Speed = ufoXspeed * 1.5f;

                    ufo.MoveController = mc;
                }
            }
            else
            {
                // Straight passes drop the controller so the sprite moves by its velocity,
                // starting from the same points InitDirection uses.
                ufo.MoveController = null;
                if (moveDirection == MoveDirection.LeftToRight)
                {
                    ufo.Position = new Vector2(clientRect.X - ufo.Width, yPos);
                    ufo.Speed = new Vector2(ufoXspeed, 0);
                }
                else
                {
                    ufo.Position = new Vector2(clientRect.Right - 8, yPos);
                    ufo.Speed = new Vector2(-ufoXspeed, 0);
                }
            }
            lastDirectionChangeX = ufo.Position.X; // initial X Pos
        }

        enum MoveDirection { LeftToRight, RightToLeft }

        Rectangle clientRect;
        Game1 theGame;
        GameLevelManager gameLevelManager;

        static Texture2D ufoTexture;

        AutomatedSprite ufo;
        /// <summary>
        /// True from launch until the UFO is destroyed or its pass ends. Draw shows the sprite only
        /// while it is set.
        /// </summary>
        bool isActive;
        float delay;
        int numDirectionChangesToMake;
        int numDirectionChangesMade;
        /// <summary>
        /// X position where the pass started or last reversed. Reversals need more than 300 px of
        /// travel from it.
        /// </summary>
        float lastDirectionChangeX;

        float delayPowerUp;

        const float initBonusPowerupDelayDefault = 2f;
        /// <summary>
        /// Current bonus-level drop interval. Only LaunchPowerupMaybeBonus lowers it, and nothing
        /// in this class raises it again.
        /// </summary>
        float initBonusPowerupDelay = 2.0f;
        /// <summary>
        /// Seconds left until the next shrink of the bonus interval; the first shrink comes after
        /// 10 s.
        /// </summary>
        float decrementDelay = 10.0f;  
        const float decrementBonusPowerupDelayEvery = 10.0f;    //every x seconds
        const float decrementAmount = 0.25f;    
        float minBonusPowerUpDelaySecs = 0.5f;
        float bonusDelay;
        float bonusPowerUpDelay;

        const int yOffset = 42;
        float yPos;

        MoveDirection moveDirection;

        /// <summary>
        /// One Bezier controller reused for every bonus pass. InitDirectionBonus attaches it to the
        /// sprite or detaches it.
        /// </summary>
        BezierCurves.CurveMoveController mc = new BezierCurves.QuadBezierCurveController();

        Random rnd = new Random();
    }
}
