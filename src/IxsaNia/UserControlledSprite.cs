using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IxsaNia
{
    /// <summary>
    /// A sprite moved left or right by input and held inside the client bounds.
    /// </summary>
    public class UserControlledSprite : Sprite
    {
        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        public override Vector2 direction
        {
            // inputDirection is a unit step on X or zero, so speed sets the pixels per second on
            // each axis.
            get { return inputDirection * speed; }
        }

        /// <summary>
        /// Moves the left.
        /// </summary>
        public void MoveLeft()
        {
            // The vector is cleared first so that repeated calls never add up beyond a speed of 1.
            inputDirection = Vector2.Zero;
            inputDirection.X -= 1.0f;
        }
        /// <summary>
        /// Moves the right.
        /// </summary>
        public void MoveRight()
        {
            inputDirection = Vector2.Zero;
            inputDirection.X += 1.0f;
        }
        /// <summary>
        /// Stops the moving.
        /// </summary>
        public void StopMoving()
        {
            inputDirection = Vector2.Zero;
        }

        //we need a private vector2 for storing keyboard input
        private Vector2 inputDirection = Vector2.Zero;

        //same as the base sprite's constructor
        public UserControlledSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize, Vector2 speed)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, null, 0)
        {

        }
        //also we need our own version of this one since we assume default value of timePerFrame
        public UserControlledSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize, Vector2 speed, int millisecondsPerFrame)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame, null, 0)
        {

        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="clientBounds">The client bounds.</param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {
            // Movement is scaled by the frame time so speed does not depend on the frame rate.
            position += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (position.X < clientBounds.Left)
                position.X = clientBounds.Left;
            if (position.Y < clientBounds.Top)
                position.Y = clientBounds.Top;

            // The right and bottom limits subtract the scaled frame size, so the whole sprite, not
            // just its corner, stays on screen.
            if (position.X > clientBounds.Left + clientBounds.Width - frameSize.X * scale)
                position.X = clientBounds.Left + clientBounds.Width - frameSize.X * scale;
            if (position.Y > clientBounds.Top + clientBounds.Height - frameSize.Y * scale)
                position.Y = clientBounds.Top + clientBounds.Height - frameSize.Y * scale;

            // The base update runs after clamping, so it sees the corrected position.
            base.Update(gameTime, clientBounds);
        }
    }
}
