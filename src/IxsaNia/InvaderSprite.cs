/*
 * An enemy sprite that adds hit counting, an optional fade-in and random bullet firing on top of
 * the automated sprite's movement and animation. The three-argument Update is the per-frame entry
 * point. It adjusts alpha for fading and damage, then runs the two-argument Update, which counts
 * frames and defers to the base class, and then decides whether to fire. Firing is gated through
 * the grid's level manager: it happens only during play, not on bonus levels, and only after the
 * cooldown has expired. Even then it depends on a random roll against values that vary with how
 * many invaders remain.
 */
#region Using Statements
using System;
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
    public class InvaderSprite : AutomatedSprite
    {
        // NumID of each invader type
        public const int invader1 = 1;
        public const int invader2 = 2;
        public const int invader3 = 3;

        private const int numHitsToDestroyDefault = 1;
        /// <summary>
        /// Alpha added on each update while fading in.
        /// </summary>
        private const int fadeIncrement = 2;

        /// <summary>
        /// Seconds left before this invader may fire again; zero or less means it is free to roll.
        /// </summary>
        float fireTimer = 0.0f;

        float timer;
        public float Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        /// <summary>
        /// One generator shared by all invaders, so every roll comes from the same sequence.
        /// </summary>
        private static Random rnd = new Random();

        InvadersGrid invadersGrid;
        /// <summary>
        /// Must be set before the three-argument Update runs, because that method reads the level
        /// manager through it.
        /// </summary>
        public InvadersGrid InvadersGrid
        {
            set { invadersGrid = value; }
        }

        bool fadeIn = false;
        public bool FadeIn
        {
            get { return fadeIn; }
            set { fadeIn = value; }
        }

        int numHitsToDestroy = numHitsToDestroyDefault;
        public int NumHitsToDestroy
        {
            get { return numHitsToDestroy; }
            set { numHitsToDestroy = value; }
        }

        int numHits = 0;
        public int NumHits
        {
            get { return numHits; }
            set { numHits = value; }
        }

        /// <summary>
        /// True only when the hit count equals the target exactly; with the default target of 1,
        /// the first hit destroys the invader.
        /// </summary>
        public bool IsDestroyed
        {
            get { return numHits == numHitsToDestroy; }
        }

        bool isHighlighted = false;
        public bool IsHighlighted
        {
            set { isHighlighted = value; }
            get { return isHighlighted; }
        }

        /// <summary>
        /// Incremented on every Update of this sprite.
        /// </summary>
        int numFramesSinceBaseCheck = 0;
        public int NumFramesSinceBaseCheck
        {
            get { return numFramesSinceBaseCheck; }
            set { numFramesSinceBaseCheck = value; }
        }

        public InvaderSprite()
            : base()
        {
        }

        public InvaderSprite(
            Texture2D textureImage,
            Vector2 position,
            Point frameSize,
            int collisionOffset,
            Point currentFrame,
            Point sheetSize,
            Vector2 speed,
            string collisionCueName,
            int scoreValue,
            float delay)

            : base(
            textureImage,
            position,
            frameSize,
            collisionOffset,
            currentFrame,
            sheetSize,
            speed,
            collisionCueName,
            scoreValue)
        {
            // Each constructor sets the one-hit default and clears the hit count.
            numHitsToDestroy = numHitsToDestroyDefault;
            numHits = 0;
        }

        public InvaderSprite(
            Texture2D textureImage,
            Vector2 position,
            Point frameSize,
            int collisionOffset,
            Point currentFrame,
            Point sheetSize,
            Vector2 speed,
            int millisecondsPerFrame,
            string collisionCueName,
            int scoreValue,
            float delay)

            : base(
            textureImage,
            position,
            frameSize,
            collisionOffset,
            currentFrame,
            sheetSize,
            speed,
            millisecondsPerFrame,
            collisionCueName,
            scoreValue)
        {
            numHitsToDestroy = numHitsToDestroyDefault;
            numHits = 0;
        }

        public InvaderSprite(
            Texture2D textureImage,
            Vector2 position,
            Point frameSize,
            int collisionOffset,
            Point currentFrame,
            Point sheetSize,
            Vector2 speed,
            string collisionCueName,
            int scoreValue,
            float scale,
            float delay)

            : base(
            textureImage,
            position,
            frameSize,
            collisionOffset,
            currentFrame,
            sheetSize,
            speed,
            collisionCueName,
            scoreValue,
            scale)
        {
            numHitsToDestroy = numHitsToDestroyDefault;
            numHits = 0;
        }

        public InvaderSprite(
            Texture2D textureImage,
            Vector2 position,
            Point frameSize,
            int collisionOffset,
            Point currentFrame,
            Point sheetSize,
            Vector2 speed,
            int millisecondsPerFrame, 
            string collisionCueName,
            int scoreValue)            

            : base(
            textureImage,
            position,
            frameSize,
            collisionOffset,
            currentFrame,
            sheetSize,
            speed,
            millisecondsPerFrame,            
            collisionCueName,
            scoreValue)
        {
            numHitsToDestroy = numHitsToDestroyDefault;
            numHits = 0;
        }

        #region Override Methods
        public override void Update(
            GameTime gameTime,
            Rectangle clientBounds)
        {
            // The frame count rises before the base update moves and animates the sprite.
            numFramesSinceBaseCheck++;
            base.Update(gameTime, clientBounds);           
        }


        public void Update(
            GameTime gameTime,
            Rectangle clientBounds,
            Bullets bullets)
        {
            if (fadeIn)
            {
                Color c = Colour;
                int revisedAlphaVal = c.A;
                // Starting from alpha 0, each call adds 2, so the 128th call reaches 256, which is
                // clamped to 255 and ends the fade.
                revisedAlphaVal += fadeIncrement;                
                revisedAlphaVal = (int)MathHelper.Clamp((float)revisedAlphaVal,0,255);
                if (revisedAlphaVal == 255)
                {
                    fadeIn = false;
                }
                
                Colour = new Color(Colour.R, Colour.G, Colour.B, (byte)revisedAlphaVal);
            }

            // While partly damaged, the invader gets alpha 110 on each update.
            if (numHits > 0 &&
                numHits < numHitsToDestroy)
            {
                SetAlpha(110);
            }       

            Update(
                gameTime,
                clientBounds);

            GameLevelManager gameLevelManager = invadersGrid.GameLevelManager;
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
            {
                return;
            }

            if (gameLevelManager.IsBonusLevel)
            {
                return;
            }

            // The cooldown runs down only while it is positive, and a roll can happen on the same
            // frame it reaches zero or below.
            if (fireTimer > 0.0f)
            {
                fireTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (fireTimer > 0.0f)
            {
                return;
            }

            // Next(n) returns 0 to n-1, so the chance of firing on a frame is probability divided
            // by chance; for example, 5 against 1000 fires on 0.5% of frames.
            if (rnd.Next(gameLevelManager.GameplayStateManager.GetInvaderFireChance(invadersGrid.NumInvadersRemaining)) < gameLevelManager.GameplayStateManager.GetInvaderFireProbability(invadersGrid.NumInvadersRemaining))
            {
                // The cooldown restarts whether or not the bullet list accepts the new bullet.
                fireTimer = gameLevelManager.GameplayStateManager.GetInvaderFireRate();
                Vector2 currentPosition = Position;
                // The bullet starts near the horizontal centre and 12 pixels above the bottom of
                // the scaled sprite; for a sprite 32 wide and 32 high at scale 1, that is 15
                // across and 20 down.
                float acrossOffset = (Width * scale / 2) - 1;
                float downOffset = (Height * scale) - 12;
                Vector2 bulletPosition = new Vector2((currentPosition.X + acrossOffset), (currentPosition.Y + downOffset));
                bool added = bullets.Add(bulletPosition, 0.5f, -1);

                // The drop sound plays only when the bullet was added.
                if (added)
                {
                    (gameLevelManager.Game as Game1).SoundManager.PlayInvaderDropBulletSound();
                }
            }
        }
        #endregion
    }

}
