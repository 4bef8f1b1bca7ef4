/*
 * Moves a sprite each update either in a straight line at its speed vector, scaled by elapsed
 * seconds, or along a path produced by an attached CurveMoveController, then hands off to
 * Sprite.Update for frame animation. The inherited speed field doubles as the direction, so the
 * reverse and set-direction helpers steer the straight-line motion. StoppedMoving freezes position
 * without halting animation.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace IxsaNia
{
    public class AutomatedSprite : Sprite
    {
        private BezierCurves.CurveMoveController moveController;
	    /// <summary>
	    /// When true, Update skips every position change but still runs the base animation step.
	    /// </summary>
	    private bool stoppedMoving;

	    public bool StoppedMoving
	    {
		    get { return stoppedMoving; }
		    set { stoppedMoving = value; }
	    }

	    /// <summary>
	    /// When non-null, this replaces straight-line motion: Update passes it the elapsed seconds
	    /// and the position by reference for it to advance. Constructors and the ten-argument Init
	    /// clear it, so it must be assigned after initialisation.
	    /// </summary>
	    public BezierCurves.CurveMoveController MoveController
	    {
		    get { return moveController; }
		    set { moveController = value; }
	    }


        #region Overridden draw and update and constructors

	    /// <summary>
	    /// The raw speed vector in pixels per second, not a unit vector; Update multiplies it by
	    /// elapsed seconds.
	    /// </summary>
	    public override Vector2 direction { get { return speed; } }

	    public void ReverseXDirection()
	    {
		    // Negating one component mirrors travel on that axis, e.g. speed (100, 40) becomes
		    // (-100, 40).
		    speed.X *= -1;
	    }

	    public void ReverseYDirection()
	    {
		    speed.Y *= -1;
	    }

	    public void SetDirection(Vector2 direction)
	    {
		    speed = direction;
	    }

	    public override void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
		      Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue)
	    {
		    base.Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame,collisionCueName, scoreValue);
		    // Sprite's shorter Init overloads route through this virtual method, so each of them
		    // also clears a controller left from earlier use.
		    MoveController = null;
	    }

	    public AutomatedSprite()
		    : base()
	    {
		    
	    }

	    public AutomatedSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
	                           Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue) : base(textureImage,position,frameSize,collisionOffset,currentFrame,sheetSize,speed, collisionCueName, scoreValue)
	    {
		    moveController = null;
	    }

		public AutomatedSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
					   Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue)
			: base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame, collisionCueName, scoreValue)
		{
			moveController = null;
		}

		public AutomatedSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
	                           Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue, float scale) : base(textureImage,position,frameSize,collisionOffset,currentFrame,sheetSize,speed, collisionCueName, scoreValue, scale)
	    {
		    moveController = null;
	    }

	    // Update sprite
	    public override void Update(GameTime gameTime, Rectangle clientBounds)
	    {
			// Movement scales with time, not frames: speed (120, 0) over a 1/60 s tick moves 2
			// pixels right.
			if (!stoppedMoving)
			{
				// Move the sprite, moving with delta mod time not frames,
				if (moveController == null)
					position += (direction * (float)gameTime.ElapsedGameTime.TotalSeconds);
				else
					moveController.GetNextPositionRotation((float)gameTime.ElapsedGameTime.TotalSeconds, ref position);
			}

		    // Runs even when stopped or controller-driven, so animation and the update counter
		    // keep advancing.
		    base.Update(gameTime, clientBounds);
	    }

        #endregion

    }//end sprite class
}
