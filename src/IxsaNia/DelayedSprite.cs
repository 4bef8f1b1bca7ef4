/*
 * Holds an automated sprite inert for a set number of seconds before it starts moving and
 * animating. The delay comes from the constructor or the extra Init overloads, and Update counts
 * it down by elapsed time, forwarding to AutomatedSprite.Update only once it has run out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
	public class DelayedSprite : AutomatedSprite
	{
		/// <summary>
		/// Seconds left before the sprite activates; the parameterless constructor leaves it at 0,
		/// so such a sprite activates on its first update unless Init sets a delay.
		/// </summary>
		private float delay;

		#region Constructors

		public DelayedSprite()
			: base()
		{

		}

		public DelayedSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
			   Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue, float delay)
			: base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame, collisionCueName, scoreValue)
		{
			this.delay = delay;
		}

		/// <summary>
		/// Reuses the base Init to reset all sprite state and then stores a fresh delay, so one
		/// object can be re-initialised with a new countdown.
		/// </summary>
		public void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
			   Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue, float delay)
		{ 
			base.Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame, collisionCueName, scoreValue);
			this.delay = delay;
		}

		public DelayedSprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
					   Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue, float scale, float delay)
			: base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, collisionCueName, scoreValue, scale)
		{
			this.delay = delay;
		}

		public void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
					   Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue, float scale, float delay)
		{
			base.Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, collisionCueName, scoreValue, scale);
			this.delay = delay;
		}

		#endregion

		public override void Update(GameTime gameTime, Rectangle clientBounds)
		{
			// Subtracting before the test means a 1.5 s delay at 60 updates per second holds for
			// about 90 calls, during which nothing moves, animates or increments the update
			// counter. The value keeps falling below zero afterwards, so the hold never returns
			// without a new Init.
			delay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (delay > 0)
				return;
			base.Update(gameTime, clientBounds);
		}
	}
}
