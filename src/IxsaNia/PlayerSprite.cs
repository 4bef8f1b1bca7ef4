#region File Description
//-----------------------------------------------------------------------------
// PlayerSprite.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace IxsaNia
{
    /// <summary>
    /// Represents one of the user-controlled player character sprites.
    /// </summary>
    public class PlayerSprite : UserControlledSprite
    {
        #region Invincibility 
        /// <summary>
        /// Length of the invincibility window in seconds; the constructors and the setter reload
        /// currentInvincibleTime from it, so changing it changes every window.
        /// </summary>
        private const float invincibleTimeInit = 2.5f;
        private bool isInvincible = false;

        public bool IsInvincible
        {
            get { return isInvincible; }
            // Turning invincibility on always restarts a full window, even if it was already on.
            // The sprite starts fully opaque in the isFadingOut phase. SetAlpha is not called
            // here, so nothing visible changes until the next Update. Turning it off clears both
            // timers and applies full opacity at once through SetAlpha, which matches the expiry
            // branch in Update.
            set 
            { 
                isInvincible = value;

                // are we turning invincibilty on?
                if (isInvincible)
                {
                    isFadingOut = true;
                    currentFadeTime = fadeTimeInit;
                    currentInvincibleTime = invincibleTimeInit;
                    alpha = 255;
                }
                else
                {
                    // Turn off invincibility
                    isInvincible = false;
                    alpha = 255;
                    currentInvincibleTime = 0;
                    currentFadeTime = 0;
                    SetAlpha(alpha);
                }
            }
        }


        /// <summary>
        /// Counts down in seconds in Update, and only while isInvincible is true.
        /// </summary>
        private float currentInvincibleTime = invincibleTimeInit;
        /// <summary>
        /// Length of one flash phase in seconds. Update alternates two such phases, so one full
        /// flash cycle lasts 0.4 seconds.
        /// </summary>
        private const float fadeTimeInit   = 0.2f;

        /// <summary>
        /// Picks which lerp formula Update uses. It flips each time currentFadeTime runs out.
        /// </summary>
        private bool isFadingOut = false;
        private float currentFadeTime = fadeTimeInit;

        /// <summary>
        /// Last alpha computed by Update, passed to SetAlpha as a byte from 0 to 255.
        /// </summary>
        byte  alpha = 255;

#endregion

        #region Constructors

        /// <summary>
        /// Constructs a new player sprite.
        /// </summary>
        public PlayerSprite(Texture2D textureImage,Vector2 position, Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize, Vector2 speed)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed)
        {
                // Defaults for invincibilty
                isInvincible = false;
                // Restates the field initialisers, so both constructors start in the same
                // non-invincible state.
                isFadingOut = false;
                currentFadeTime = fadeTimeInit;
                currentInvincibleTime = invincibleTimeInit;
                alpha = 255;
        }

        /// <summary>
        /// Overridden constructor, to support player-specific animation.
        /// </summary>
        public PlayerSprite(Texture2D textureImage,Vector2 position, Point frameSize,
            int collisionOffset, Point currentFrame, Point sheetSize,
            Vector2 speed, int millisecondsPerFrame)
            : base(textureImage, position, frameSize, collisionOffset,
          currentFrame, sheetSize, speed, millisecondsPerFrame) 
        {
            // Defaults for invincibilty
            isInvincible = false;
            // Same defaults as the other constructor; keep the two in step when adding state.
            isFadingOut = false;
            currentFadeTime = fadeTimeInit;
            currentInvincibleTime = invincibleTimeInit;
            alpha = 255;

        }

        #endregion

        #region Update

        /// <summary>
        /// Update invincibilty timer and flash the player if the timer is still on
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {
            // Base movement and animation run every frame whether or not the player is invincible.
            base.Update(gameTime, clientBounds);

            if (isInvincible)
            {
                float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Elapsed frame time is taken off the window first. A long frame can push the
                // timer below zero, and the expiry branch then sets it back to exactly 0.
                currentInvincibleTime -= time;

                // Has the invincibilty timer expired?
                if (currentInvincibleTime <= 0)
                {
                    // Turn off invincibility
                    isInvincible = false;
                    alpha = 255;
                    currentInvincibleTime = 0;
                    currentFadeTime = 0;
                    SetAlpha(alpha);
                }
                else
                {
                    // Flash baby flash
                    currentFadeTime -= time;
                    if (isFadingOut)
                    {
                        // Lerp(255, 0, t) is 255 - 255t, with t = currentFadeTime / 0.2. As the
                        // timer runs down, alpha rises from 0 toward 255. For example, 0.05 s into
                        // the phase gives t = 0.75 and alpha 63. Once the timer goes negative, t <
                        // 0 and Lerp exceeds 255: at -0.01 s, t = -0.05 gives 267.75. The clamp
                        // stops the byte cast from wrapping that value.
                        alpha = (byte)MathHelper.Clamp(MathHelper.Lerp(255, 0, currentFadeTime / fadeTimeInit), 0, 255);

                        if (currentFadeTime <= 0)
                        {
                            isFadingOut = false;
                            // Resetting to the full phase length drops any overshoot below zero,
                            // so phases stay a fixed length instead of absorbing frame-time error.
                            currentFadeTime = fadeTimeInit;
                        }
                    }
                    else
                    {
                        // Lerp(0, 255, t) is 255t, so alpha falls from 255 toward 0 as the timer
                        // runs down. For example, t = 0.5 gives 127. A negative t gives a negative
                        // value, which the clamp holds at 0.
                        alpha = (byte)MathHelper.Clamp(MathHelper.Lerp(0, 255, currentFadeTime / fadeTimeInit), 0, 255);

                        if (currentFadeTime <= 0)
                        {
                            isFadingOut = true;
                            currentFadeTime = fadeTimeInit;
                            
                        }
                    }

                    // Applied every frame while invincible, so the flash follows the timer frame
                    // by frame.
                    SetAlpha(alpha);
                }
            }
        }

        #endregion

    }

}
