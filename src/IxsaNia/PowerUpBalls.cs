#region File Description
//-----------------------------------------------------------------------------
//
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace IxsaNia
{
    /// <summary>
    /// Collection of bouncing power-up balls
    /// </summary>
    public class PowerUpBalls : TransientSprites
    {
        #region Constants

        private const int moveSpeed = 300;
        private const int animateSpeed = 12;
        /// <summary>
        /// Equals the sprite sheet's 4 x 8 frames, so the animation uses every frame.
        /// </summary>
        private const int numFramesToAnimate = 32;
        /// <summary>
        /// Bounce ranges in pixels for Random.Next, whose upper bound is exclusive. Heights
        /// therefore fall in 300..899 and widths in 200..799.
        /// </summary>
        private const int maxBounceHeight = 900;
        private const int minBounceHeight = 300;
        private const int maxBounceWidth = 800;
        private const int minBounceWidth = 200;
        /// <summary>
        /// Most balls allowed on screen at once in the UFO bonus level. Other levels allow one.
        /// </summary>
        private const int maxNumBonusBalls = 25;
        /// <summary>
        /// How many random draws the Texture getter makes while trying to avoid a recently used
        /// colour.
        /// </summary>
        private const int MaxColourCheck = 5;
        /// <summary>
        /// Length of the recent-colour history the Texture getter avoids.
        /// </summary>
        private const int ColourQueueSize = 5;

        /// <summary>
        /// The order of these values matters. The Texture getter casts rnd.Next(n) to this enum:
        /// Next(2) gives only red or purple, Next(8) gives the eight plain colours, and Next(9) can
        /// also give special, whose value is 8.
        /// </summary>
        public enum eColours
        { 
            red,
            purple,
            yellow,
            orange,
            lightBlue,
            darkBlue,
            green,
            pink,
            special,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static and shared by all instances, and loaded in LoadContent. A ball's colour is found
        /// by comparing its texture reference against these fields.
        /// </summary>
        private static Texture2D textureOrange;
        private static Texture2D textureYellow;
        private static Texture2D textureRed;
        private static Texture2D textureLightBlue;
        private static Texture2D textureDarkBlue;
        private static Texture2D textureGreen;
        private static Texture2D texturePurple;
        private static Texture2D texturePink;
        private static Texture2D textureSpecial;
        private Random rnd = new Random();
        /// <summary>
        /// 4 x 8 frames, each 28 x 27 pixels.
        /// </summary>
        private Point sheetDimensions = new Point(4, 8);
        private Point frameDimensions = new Point(28, 27);
        /// <summary>
        /// Created in LoadContent, so Add must not run before LoadContent has been called.
        /// </summary>
        private ResourcePool.Pool<BezierCurves.QuadBezierCurveController> curvePool;
        /// <summary>
        /// Bounded FIFO of the last five colours handed out, kept by EnqueueLastUsedColour.
        /// </summary>
        private Queue<eColours> lastUsedColoursQueue = new Queue<eColours>(ColourQueueSize);

        #endregion

        #region Constructor

        public PowerUpBalls(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
            // Sets the gameLevelManager field to the manager passed in; the rest of the class
            // reads it for level state and effects.
            this.gameLevelManager = gameLevelManager;
        }

        #endregion

        #region Properties

        public override int PoolCapacity
        {
            get { return PoolConstants.powerUpBallsCapacity; }
        }

        #endregion

        #region Methods


        /// <summary>
        /// The UFO bonus level allows up to 25 simultaneous balls. Every other level allows a new
        /// ball only when none is active.
        /// </summary>
        protected bool CanAddPowerUp()
        {
            if ((theGame as Game1).GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO)
            {
                return (NumActiveSprites < maxNumBonusBalls);
            }
            else
            {
                return (NumActiveSprites == 0);
            }
        }

        /// <summary>
        /// Add a single powerup
        /// </summary>
        public void AddPowerupBall(Vector2 pos)
        {
            // If the limit is reached, the call does nothing: no ball and no sound.
            if (CanAddPowerUp())
            {
                // The looping ball sound starts only outside bonus levels. IsFinishedCallback
                // stops it under the same IsBonusLevel test.
                if (!gameLevelManager.IsBonusLevel)
                {
                    (theGame as Game1).SoundManager.StartPowerupBallSound();
                }
                // The id passed here becomes the curve pool key. The sprite's own Id is
                // overwritten by SetIdForTexture.
                Add(pos, 0.65f, "PowerupBall");

                (theGame as Game1).SoundManager.PlayPlasmaBallEmittedSound();
            }
        }

        /// <summary>
        /// Builds the path as a chain of three-point quadratic segments (start, control, end). The
        /// first segment drops from pos to a landing spot just inside the bottom-right corner. Its
        /// control point sits on the far side of pos from that landing, at half of pos's distance
        /// to the right edge, and half the screen height lower. For example, Right 1280 and pos.X
        /// 1000 give a control X of 860. Each later hop moves left by a random width and peaks a
        /// random height above the landing line.
        /// </summary>
        private void AddWayPointsFromRight(BezierCurves.CurveMoveController mc, Vector2 pos)
        {
            Vector2 currentPoint = new Vector2(pos.X, pos.Y);
            Vector2 lastPoint = new Vector2(pos.X + (pos.X - clientRect.Right) / 2, pos.Y + clientRect.Height / 2);
            Vector2 nextPoint = new Vector2(clientRect.Right - 30, clientRect.Bottom - 60);
            mc.AddWayPoint(currentPoint);
            mc.AddWayPoint(lastPoint);
            mc.AddWayPoint(nextPoint);

            // Do-while, so at least one hop is always added. The loop stops once a landing X
            // passes the left edge. Each hop moves at least 200 pixels, so the hop count is
            // bounded by about screen width / 200 + 1.
            do
            {
                currentPoint = nextPoint;
                int width = rnd.Next(minBounceWidth, maxBounceWidth);
                int height = rnd.Next(minBounceHeight, maxBounceHeight);
                // Vector2 is a struct, so the points already added are copies. Reusing lastPoint
                // and nextPoint here does not alter them.
                lastPoint.X = currentPoint.X - (width / 2);
                lastPoint.Y = currentPoint.Y - (height);
                nextPoint.X = currentPoint.X - (width);
                nextPoint.Y = currentPoint.Y;

                mc.AddWayPoint(currentPoint);
                mc.AddWayPoint(lastPoint);
                mc.AddWayPoint(nextPoint);
            }
            while (nextPoint.X >= clientRect.Left);
        }

        private void AddWayPointsFromRightBonus(BezierCurves.CurveMoveController mc, Vector2 pos)
        {
            Vector2 currentPoint = new Vector2(pos.X, pos.Y);
            // Differs from AddWayPointsFromRight only here. The first control point's Y is halfway
            // between pos.Y and Bottom, rather than pos.Y plus half the screen height.
            Vector2 lastPoint = new Vector2(pos.X + (pos.X - clientRect.Right) / 2, pos.Y + (clientRect.Bottom - pos.Y) / 2);
            Vector2 nextPoint = new Vector2(clientRect.Right - 30, clientRect.Bottom - 60);
            mc.AddWayPoint(currentPoint);
            mc.AddWayPoint(lastPoint);
            mc.AddWayPoint(nextPoint);

            do
            {
                currentPoint = nextPoint;
                int width = rnd.Next(minBounceWidth, maxBounceWidth);
                int height = rnd.Next(minBounceHeight, maxBounceHeight);
                lastPoint.X = currentPoint.X - (width / 2);
                lastPoint.Y = currentPoint.Y - (height);
                nextPoint.X = currentPoint.X - (width);
                nextPoint.Y = currentPoint.Y;

                mc.AddWayPoint(currentPoint);
                mc.AddWayPoint(lastPoint);
                mc.AddWayPoint(nextPoint);
            }
            while (nextPoint.X >= clientRect.Left);
        }

        /// <summary>
        /// Mirror of AddWayPointsFromRight. It first lands just inside the left edge and bounces
        /// rightwards until it passes the right edge.
        /// </summary>
        private void AddWayPointsFromLeft(BezierCurves.CurveMoveController mc, Vector2 pos)
        {
            Vector2 currentPoint = new Vector2(pos.X, pos.Y);
            // Mirror of the right-side start: pos.X - (Left - pos.X) / 2 puts the control point on
            // the side away from the left landing spot. For example, Left 0 and pos.X 200 give
            // 300.
            Vector2 lastPoint = new Vector2(pos.X - (clientRect.Left - pos.X) / 2, pos.Y + clientRect.Height / 2);
            Vector2 nextPoint = new Vector2(clientRect.Left + 30, clientRect.Bottom - 60);
            mc.AddWayPoint(currentPoint);
            mc.AddWayPoint(lastPoint);
            mc.AddWayPoint(nextPoint);

            do
            {
                currentPoint = nextPoint;
                int width = rnd.Next(minBounceWidth, maxBounceWidth);
                int height = rnd.Next(minBounceHeight, maxBounceHeight);
                lastPoint.X = currentPoint.X + (width / 2);
                lastPoint.Y = currentPoint.Y - (height);
                // Hops move rightward by a width in 200..799, and the loop stops once a landing X
                // passes the right edge.
                nextPoint.X = currentPoint.X + (width);
                nextPoint.Y = currentPoint.Y;

                mc.AddWayPoint(currentPoint);
                mc.AddWayPoint(lastPoint);
                mc.AddWayPoint(nextPoint);
            }
            while (nextPoint.X <= clientRect.Right);
        }

        private void AddWayPointsFromLeftBonus(BezierCurves.CurveMoveController mc, Vector2 pos)
        {
            Vector2 currentPoint = new Vector2(pos.X, pos.Y);
            // Bonus mirror: the first control point's Y is halfway between pos.Y and Bottom.
            Vector2 lastPoint = new Vector2(pos.X - (clientRect.Left - pos.X) / 2, pos.Y + (clientRect.Bottom - pos.Y) / 2);
            Vector2 nextPoint = new Vector2(clientRect.Left + 30, clientRect.Bottom - 60);
            mc.AddWayPoint(currentPoint);
            mc.AddWayPoint(lastPoint);
            mc.AddWayPoint(nextPoint);

            do
            {
                currentPoint = nextPoint;
                int width = rnd.Next(minBounceWidth, maxBounceWidth);
                int height = rnd.Next(minBounceHeight, maxBounceHeight);
                lastPoint.X = currentPoint.X + (width / 2);
                lastPoint.Y = currentPoint.Y - (height);
                nextPoint.X = currentPoint.X + (width);
                nextPoint.Y = currentPoint.Y;

                mc.AddWayPoint(currentPoint);
                mc.AddWayPoint(lastPoint);
                mc.AddWayPoint(nextPoint);
            }
            while (nextPoint.X <= clientRect.Right);
        }

        /// <summary>
        /// Builds the movement curve before the sprite exists, then attaches it. Everything after
        /// base.Add reads ks.Texture, so the id, speed change and animation change follow whatever
        /// texture the new sprite was given there.
        /// </summary>
        public override KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            BezierCurves.CurveMoveController mc = curvePool.New(id);

            // The ball's speed comes from the gameplay state manager at spawn time. Later changes
            // to that speed do not affect balls already moving.
            mc.Init((theGame as Game1).GameplayStateManager.GetPlasmaBallSpeed(), false);

            // Next(100) returns 0..99. Values 51..99 pick the left path (49%), and 0..50 pick the
            // right path (51%).
            int isLeftRight = rnd.Next(100);
            if (isLeftRight > 50)
            {
                // Bonus levels use the variants whose first control point stays between pos and
                // the bottom edge.
                if (gameLevelManager.IsBonusLevel)
                    AddWayPointsFromLeftBonus(mc, pos);
                else
                    AddWayPointsFromLeft(mc, pos);
            }
            else
            {
                if (gameLevelManager.IsBonusLevel)
                    AddWayPointsFromRightBonus(mc, pos);
                else
                    AddWayPointsFromRight(mc, pos);
            }

            // Always uses "PowerupBall" as the id here, whatever id the caller passed;
            // SetIdForTexture replaces it next.
            KickSprite ks = base.Add(pos, layerDepth, "PowerupBall");
            SetIdForTexture(ks);
            if (ks.Texture == textureSpecial)
                mc.Speed -= 40;
            // The sprite is driven by the pooled curve from here on. IsFinishedCallback returns
            // this controller to curvePool.
            ks.MoveController = mc;
            ks.Mode = KickSprite.mode.moveToFinish;
            ks.InitModeMoveToFinish(Vector2.Zero, Vector2.Zero, 0f);
            // Special balls get an AminateSpeed of 60, replacing the class's AnimateSpeed of 12
            // for that sprite.
            if (ks.Texture ==textureSpecial)
                ks.AminateSpeed = 60;
            return ks;
        }



        /// <summary>
        /// Chooses by texture reference. The final branch covers the dark blue texture, the special
        /// texture and any other texture, so special balls flash and emit particles in (33, 147,
        /// 255).
        /// </summary>
        public Color GetBaseColour(KickSprite ks)
        {
            if (ks.Texture == textureYellow)
            {
                return new Color(255, 255, 12);
            }
            else if (ks.Texture == textureRed)
            {
                return Color.Red;
            }
            else if (ks.Texture == texturePurple)
            {
                return new Color(175, 37, 255);
            }
            else if (ks.Texture == texturePink)
            {
                return new Color(255, 33, 190);
            }
            else if (ks.Texture == textureOrange)
            {
                return new Color(255, 173, 12);
            }
            else if (ks.Texture == textureLightBlue)
            {
                return Color.Cyan;
            }
            else if (ks.Texture == textureGreen)
            {
                return Color.Lime;
            }
            else
            {
                return new Color(33, 147, 255);
            }
        }

        /// <summary>
        /// The final branch also catches special balls, giving them the dark blue id. Bullet hits
        /// on special balls take a separate branch and never pass this id to AddPowerup.
        /// </summary>
        protected void SetIdForTexture(KickSprite ks)
        {
            if (ks.Texture == textureYellow)
            {
                ks.Id = "powerupballYellow";
            }
            else if (ks.Texture == textureRed)
            {
                ks.Id = "powerupballRed";
            }
            else if (ks.Texture == texturePurple)
            {
                ks.Id = "powerupballPurple";
            }
            else if (ks.Texture == texturePink)
            {
                ks.Id = "powerupballPink";
            }
            else if (ks.Texture == textureOrange)
            {
                ks.Id = "powerupballOrange";
            }
            else if (ks.Texture == textureLightBlue)
            {
                ks.Id = "powerupballLightBlue";
            }
            else if (ks.Texture == textureGreen)
            {
                ks.Id = "powerupballGreen";
            }
            else
            {
                ks.Id = "powerupballDarkBlue";
            }
        }


        /// <summary>
        /// Returns the curve controller to curvePool so it can be reused by a later Add.
        /// </summary>
        protected override void IsFinishedCallback(KickSprite ks)
        {
            // Stops the looping sound only outside bonus levels, matching where AddPowerupBall
            // starts it.
            if (!gameLevelManager.IsBonusLevel)
                (theGame as Game1).SoundManager.StopPowerupBallSound();
            if (ks.MoveController != null)
                curvePool.Return(ks.MoveController as BezierCurves.QuadBezierCurveController);
        }

        /// <summary>
        /// Maps a texture back to its enum colour for the trail system. Special or unknown textures
        /// fall through to yellow.
        /// </summary>
        public eColours GetColourForTexture(Texture2D texture)
        {
            if (texture == textureDarkBlue)
            {
                return eColours.darkBlue;
            }
            else if (texture == textureGreen)
            {
                return eColours.green;
            }
            else if (texture == textureLightBlue)
            {
                return eColours.lightBlue;
            }
            else if (texture == textureOrange)
            {
                return eColours.orange;
            }
            else if (texture == texturePink)
            {
                return eColours.pink;
            }
            else if (texture == texturePurple)
            {
                return eColours.purple;
            }
            else if (texture == textureRed)
            {
                return eColours.red;
            }
            else if (texture == textureYellow)
            {
                return eColours.yellow;
            }
            return eColours.yellow;
        }

        private void EnqueueLastUsedColour(eColours col)
        {
            // Drops the oldest entry once five are held, so the queue never grows past
            // ColourQueueSize.
            if (lastUsedColoursQueue.Count >= ColourQueueSize)
            {
                lastUsedColoursQueue.Dequeue();
            }
            lastUsedColoursQueue.Enqueue(col);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Get the imagery for this type.
        /// </summary>
        public override Texture2D Texture
        {
            // Every read draws a new random colour and records it in the history. Two reads can
            // therefore return different textures and push two entries.
            get
            {
                eColours col = eColours.special;
                // Up to five draws. Special is accepted at once. A plain colour is accepted only
                // if it is not in the last five used. If all five draws repeat, the fifth draw is
                // kept anyway. In the invaders bonus level only red and purple are possible, so
                // once both are in history every pick ends on the fifth draw.
                for (int i = 0; i < MaxColourCheck; i++)
                {
                    if ((theGame as Game1).GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders)
                    {
                        col = (eColours)rnd.Next(2);
                    }
                    else
                    {
                        // Special (index 8) can appear only when both the current and next level
                        // types are normal. Each draw then has a 1 in 9 chance of special.
                        if ((theGame as Game1).GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelNormal &&
                            (theGame as Game1).GameplayStateManager.NextLevelType == GameplayStateManager.EnumLevelType.LevelNormal)
                            col = (eColours)rnd.Next(9);
                        else
                            col = (eColours)rnd.Next(8);
                    }

                    if (col != eColours.special && lastUsedColoursQueue.Contains(col))
                        continue;
                    else
                        break;
                }
                
                // Special is recorded too, but it never blocks a later draw, because the check
                // above skips it.
                EnqueueLastUsedColour(col);

                switch (col)
                {
                    case eColours.darkBlue:
                        return textureDarkBlue;
                    case eColours.green:
                        return textureGreen;
                    case eColours.lightBlue:
                        return textureLightBlue;
                    case eColours.orange:
                        return textureOrange;
                    case eColours.pink:
                        return texturePink;
                    case eColours.purple:
                        return texturePurple;
                    case eColours.red:
                        return textureRed;
                    case eColours.yellow:
                        return textureYellow;
                    case eColours.special:
                        return textureSpecial;
                    default:
                        // Values outside the enum also fall back to the special texture.
                        return textureSpecial;
                }

            }

        }

        /// <summary>
        /// No font is used
        /// </summary>
        public override SpriteFont SpriteFont
        {
            get { return null;}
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


        #endregion

        #region Public

        /// <summary>
        /// Get the  Ball that is hit by this bullet. 
        /// This is not ideal, as we return, say the ball for singleplayer even if it was player 2's bullet.
        /// However, it would be OTT to pass in the players to know which one fired the bullet..
        /// </summary>
        private KickSprite GetPowerUpHitBySprite(Sprite sprite)
        {
            // Returns the first active ball in Transients order that collides with the sprite, so
            // one bullet handles at most one ball per call. Returns null when none is hit.
            foreach (KickSprite ks in Transients)
            {
                if (sprite.HasCollided(ks))
                {
                    return ks;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the power up that is hit by this player
        /// </summary>
        private KickSprite GetPowerUpHitByPlayer(Players players, out PlayerSprite player)
        {
            // Reassigned for each ball. The method returns the first ball any player touches,
            // along with that player. If no ball is touched, it returns null and player stays
            // null.
            player = null;

            foreach (KickSprite ks in Transients)
            {
                player = players.GetPlayerCollidedWithSprite(ks);

                if (player != null)
                {
                    return ks;
                }
            }

            return null;
        }


        /// <summary>
        /// Check and handle bullet collision with this sprite
        /// returns true if the chip is hit, false if not
        /// </summary>
        public bool CheckAndHandleBulletCollision(Sprite bullet)
        {
            // Outside the InGame state nothing is hit, and bullets pass straight through.
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
                return false;

            KickSprite hitPowerup = GetPowerUpHitBySprite(bullet);

            if (hitPowerup != null)
            {
                // ooohh! shiiiny.
                gameLevelManager.SmallExplosions.Add(hitPowerup.Position, SmallExplosions.NextLayerDepth, "Powerup explo");

                // Chip is finished
                hitPowerup.IsFinished = true;

                // The show off bit
                gameLevelManager.ParticlesManager.AddPowerupParticles(new Vector2(hitPowerup.Position.X + (hitPowerup.Width / 2f), hitPowerup.Position.Y + hitPowerup.Height / 2f), GetBaseColour(hitPowerup));
                // Tints the screen brighten effect with the ball's base colour before starting it.
                gameLevelManager.ShaderBrighten.FinalColour = GetBaseColour(hitPowerup).ToVector3();
                gameLevelManager.ShaderBrighten.BrightnessInc = 0.2f;
                gameLevelManager.ShaderBrighten.Start();



                // ooooh! Another powerup for you!

                if ((theGame as Game1).GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO)
                {
                    // In the UFO bonus level, a hit counts toward stats only in the Blaster game
                    // type, but it always feeds the bonus chain and floating bonus score.
                    if ((theGame as Game1).GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
                        (theGame as Game1).Stats.IncNumHit(bullet.NumID);

                    gameLevelManager.FloatingScores.IncBonusBallBlasterChain(bullet.NumID);
                    gameLevelManager.FloatingScores.AddBonusBallBlasterBonus(hitPowerup.Position + new Vector2(20, 20), hitPowerup.Position + new Vector2(30, 40), bullet.NumID);
                }
                else
                {
                    if (hitPowerup.Texture == textureSpecial)
                    {
                        // Active power-ups and power-downs are removed before the next level is
                        // chosen as a bonus level.
                        gameLevelManager.PowerupManager.RemovePowerupDowns();
                        // Next(1000) gives 0..999, so values below 500 pick the UFO bonus level
                        // exactly half the time. Otherwise the invaders bonus level follows.
                        int rndBonusType = rnd.Next(1000);
                        if (rndBonusType < 500)
                        {
                            gameLevelManager.FloatingScores.AddPlasmaBonusMessage(hitPowerup.Position);
                            (theGame as Game1).GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelBonusUFO;
                        }
                        else
                        {
                            gameLevelManager.FloatingScores.AddInvaderBonusMessage(hitPowerup.Position);
                            (theGame as Game1).GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelBonusInvaders;
                        }

                    }
                    else
                    {
                        // The Id set by SetIdForTexture tells the power-up manager which power-up
                        // to grant, and the bullet's NumID tells it which player.
                        gameLevelManager.PowerupManager.AddPowerup(hitPowerup.Id, GetBaseColour(hitPowerup), bullet.NumID);
                        gameLevelManager.FloatingScores.AddPowerupBonus(hitPowerup.Position + new Vector2(20, 20), hitPowerup.Position + new Vector2(30, 40), bullet.NumID);
                    }
                    (theGame as Game1).Stats.IncPowerups(bullet.NumID);
                    (theGame as Game1).Stats.IncNumHit(bullet.NumID);
                }
                // And finnaly move the chip so I can't see it anymore.
                hitPowerup.Position = new Vector2(-999, -999);
            }

            // True only when a ball was hit, and that ball has already been flagged finished.
            return (hitPowerup != null);
        }

        /// <summary>
        /// Check and handle player collision with this sprite
        /// returns true if collission with this sprite two
        /// </summary>
        private bool CheckAndHandlePlayerCollision(Players players)
        {
            // Outside the InGame state players never collide with balls.
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
                return false;

            PlayerSprite player;
            KickSprite hitBall = GetPowerUpHitByPlayer(players, out player);

            if (hitBall != null)
            {
                // Only the first touching ball and the player returned for it are checked. If that
                // player is invincible, the method returns false and the ball is left in play for
                // this frame.
                if (player.IsInvincible)
                {
                    return false;
                }

                // ooohh! shiiiny.
                gameLevelManager.SmallExplosions.Add(hitBall.Position, SmallExplosions.NextLayerDepth, "Powerup explo");


                // Ball is finished
                hitBall.IsFinished = true;

                // Jelly and ice cream?
                gameLevelManager.ParticlesManager.AddPowerupParticles(new Vector2(hitBall.Position.X + (hitBall.Width / 2f), hitBall.Position.Y + hitBall.Height / 2f), GetBaseColour(hitBall));
               
                // ooooh! Another powerup for you!
                if ((theGame as Game1).GameplayStateManager.CurrentLevelType != GameplayStateManager.EnumLevelType.LevelBonusUFO)
                {
                    // Outside the UFO bonus level, touching a ball gives the player a power-down
                    // instead of a power-up. The player's NumID is cast to a PlayerIndex to pick
                    // the controller rumble.
                    gameLevelManager.Rumblers.AddRumblePowerdown((PlayerIndex)player.NumID);
                    gameLevelManager.ShaderBrighten.FinalColour = GetBaseColour(hitBall).ToVector3();
                    gameLevelManager.ShaderBrighten.BrightnessInc = 0.2f;
                    gameLevelManager.ShaderBrighten.Start();
                    gameLevelManager.PowerupManager.AddPowerdown(player.NumID);
                    gameLevelManager.FloatingScores.AddPowerdownMessage(hitBall.Position + new Vector2(20, 20));
                }
                else
                {
                    // In the UFO bonus level, the Players object handles what touching a ball
                    // means.
                    players.HandleCollisionWithPowerupBall(player);
                }

                // And finnaly move the chip so I can't see it anymore.
                hitBall.Position = new Vector2(-999, -999);
            }

            // Update ignores this result; callers only see the side effects.
            return (hitBall != null);
        }

        /// <summary>
        /// Load the graphics for this set of balls.
        /// </summary>
        public override void LoadContent()
        {
            // The pool is built here with the same capacity as the sprite pool, so Add relies on
            // LoadContent having run. Every call creates a new pool and reloads the shared static
            // textures.
            curvePool = new ResourcePool.Pool<BezierCurves.QuadBezierCurveController>(null, PoolCapacity, true);

            textureOrange = theGame.Content.Load<Texture2D>(@"images\poweruporange");
            textureYellow = theGame.Content.Load<Texture2D>(@"images\powerupyellow");
            textureRed = theGame.Content.Load<Texture2D>(@"images\powerupred");
            textureLightBlue = theGame.Content.Load<Texture2D>(@"images\poweruplightblue");
            textureDarkBlue = theGame.Content.Load<Texture2D>(@"images\powerupdarkblue");
            textureGreen = theGame.Content.Load<Texture2D>(@"images\powerupgreen");
            texturePurple = theGame.Content.Load<Texture2D>(@"images\poweruppurple");
            texturePink = theGame.Content.Load<Texture2D>(@"images\poweruppink");
            textureSpecial = theGame.Content.Load<Texture2D>(@"images\powerupspecial");
        }

        /// <summary>
        /// Update, this will also add the ball trails
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Base update runs first and moves the balls. Then each ball gets its bounce sound and
            // trail, and player collisions are checked once per frame. Bullet collisions are
            // handled through the public CheckAndHandleBulletCollision rather than here.
            base.Update(gameTime);

            foreach (KickSprite ks in Transients)
            {
                // A bounce sound plays each time a ball reaches a waypoint.
                if (ks.MoveController.IsWaypointReached)
                {
                    (theGame as Game1).SoundManager.PlayPlasmaBallBouncingSound();
                }
                AddTrail(ks);
            }
            
            CheckAndHandlePlayerCollision(gameLevelManager.Players);
        }

        private void AddTrail(KickSprite ks)
        {
            Vector2 offset = new Vector2(ks.Position.X + (ks.Width / 2f)-8, ks.Position.Y +(ks.Height/2f)-8);

            if (ks.Texture == textureSpecial)
            {
                // Special balls trigger a particle effect at their centre instead of leaving a
                // trail sprite.
                gameLevelManager.SpecialPowerupEffect.Trigger(new Vector2(ks.Position.X + (ks.Width / 2f), ks.Position.Y + (ks.Height / 2f)));
            }
            else
            {
                // Plain balls drop their trail 5 pixels right and down from the sprite's top-left
                // corner.
                offset = ks.Position + new Vector2(5, 5);
                // The trail colour is set on the Trails collection just before Add.
                gameLevelManager.Trails.NextColour = gameLevelManager.PowerUpBalls.GetColourForTexture(ks.Texture);
                KickSprite trail = gameLevelManager.Trails.Add(offset, 0.66f, "ball trail");
                // Trails are drawn at three-quarter size.
                trail.Scale = 0.75f;
            }
        }

        /// <summary>
        /// 12 for every ball, unless a sprite's own AminateSpeed was changed in Add.
        /// </summary>
        public override int AnimateSpeed
        {
            get { return animateSpeed; }
        }

        #endregion
    }
}
