/*
 * Keeps the state for one drawable game object: a texture sheet cut into equal frames, position,
 * speed, scale, rotation, tint and an optional text mode, along with bounds and collision tests.
 * Init fills or resets this state, and every constructor except the parameterless one calls it;
 * the shorter Init overloads funnel into the ten-argument one, which derived types override.
 * Update advances the frame row by row through the sheet on a millisecond timer, optionally
 * pausing on the last frame, and Draw cuts the current frame out of the texture as a source
 * rectangle or draws the text instead. Subclasses supply direction and movement.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace IxsaNia
{
    public abstract class Sprite
    {

	    private SpriteFont spriteFont;
	    private string text;
	    private Texture2D textureImage;
	    protected const int defaultMillisecondsPerFrame = 16;

	    /// <summary>
	    /// Pixel offset of the sheet's first frame within the texture; added to every source
	    /// rectangle, so the frames can start anywhere in the texture.
	    /// </summary>
	    public Point origin = new Point(0, 0);

        protected Vector2 position;
        protected Point frameSize;
	    protected int updateCounter = 0;

	    /// <summary>
	    /// collisionOffsetXscale caches collisionOffset times scale truncated to int, e.g. 5 at
	    /// scale 1.5 gives 7; every scale change in this class recomputes it and collisionRect
	    /// reads it, so any new way of changing scale must update it too.
	    /// </summary>
	    private int collisionOffset,collisionOffsetXscale;
	    private Point currentFrame, sheetSize;


	    /// <summary>
	    /// Whole milliseconds gathered since the last frame change; Update compares it with
	    /// millisecondsPerFrame.
	    /// </summary>
	    private int timeSinceLastFrame;
	    private int millisecondsPerFrame;

        /// <summary>
        /// ResetScale() returns scale to this value, which starts at 1.
        /// </summary>
        protected float originalScale = 1f;
        protected float scale = 1.0f;

        public abstract Vector2 direction { get; }

        protected Vector2 speed;
	    /// <summary>
	    /// Speed captured by Init, which ResetSpeed restores after ModifySpeed calls.
	    /// </summary>
	    private Vector2 originalSpeed;

        public int scoreValue { get; protected set; }

	    private float layerDepth;

	    private string id;

        private int numID;	   

	    private float rotation;
		private Color colour = Color.White;
		private Vector2 rotationOrigin = Vector2.Zero;

		private SpriteEffects spriteEffects;

		/// <summary>
		/// Animation pause: when pauseAnimateTime is positive, reaching the last frame holds it for
		/// that many seconds, timed by currentAnimatePausedTime and flagged by isAnimatePaused.
		/// </summary>
		private float pauseAnimateTime = 0;
		private float currentAnimatePausedTime = 0;

		private bool isAnimatePaused = false;

	    public string collisionCueName { get; private set; }

        public int NumID
        {
            get { return numID; }
            set { numID = value; }
        }

		public float PauseAnimateTime
		{
			set { pauseAnimateTime = value; }
		}

	    public SpriteEffects SpriteEffects
	    {
		    set { spriteEffects = value; }
	    }

	    public int UpdateCounter
	    {
		    get { return updateCounter; }
		    set { updateCounter = value; }
	    }

	    public float Scale
	    {
		    get { return scale; }
		    set
		    {
			    scale = value;
			    collisionOffsetXscale = (int) (collisionOffset*scale);
		    }
	    }

	    public int AnimateSpeed { get { return millisecondsPerFrame; } }

	    public float Rotation
	    {
		    // Stored in radians for SpriteBatch; the getter converts back to degrees and rounds
		    // up, e.g. a stored 30.2 degrees reads 31.
		    get { return (float) Math.Ceiling(MathHelper.ToDegrees(rotation)); }
		    set { rotation = MathHelper.ToRadians(value); }
	    }

	    public Vector2 RotationOrigin
	    {
		    get { return rotationOrigin; }
		    set { rotationOrigin = value; }
	    }

		public void SetRotationOriginMiddle()
		{
			rotationOrigin = MiddleRelative;
		}

	    /// <summary>
	    /// Centre of one unscaled frame relative to its top-left, e.g. 64 by 32 gives (32, 16);
	    /// Middle adds the position to the same offsets.
	    /// </summary>
	    public Vector2 MiddleRelative { get { return new Vector2(Width/2, Height/2); } }

	    public Vector2 Middle { get { return new Vector2(Position.X + Width/2, Position.Y + Height/2); } }

	    public string Id
	    {
		    // Falls back to the runtime type name while no id is set; Init clears it back to null.
		    get { return id == null ? GetType().Name : id; }
		    set { id = value; }
	    }

	    public Color Colour
	    {
		    get { return colour; }
		    set { colour = value; }
	    }

	    public Vector2 Speed
	    {
		    get { return speed; }
		    set { speed = value; }
	    }

	    public SpriteFont SpriteFont
	    {
		    get { return spriteFont; }
		    set { spriteFont = value; }
	    }

	    public string Text
	    {
		    get { return text; }
		    set { text = value; }
	    }

	    // Get/set animate speed
	    public int AminateSpeed
	    {
		    get { return millisecondsPerFrame; }
		    set { millisecondsPerFrame = value; }
	    }

	    // Getter for texture
	    public Texture2D Texture { get { return textureImage; } }

	    public float LayerDepth
	    {
		    get { return layerDepth; }
		    set { layerDepth = value; }
	    }

#region GetFrameData
	    //The getters for frames

	    // Point for current frame
	    public Point CurrentFramePoint { get { return currentFrame; } }


	    // Actual current frame
	    public int CurrentFrame { get { return currentFrame.X + (currentFrame.Y * sheetSize.X); } }


	    // Sheet size
	    public Point SheetSize { get { return sheetSize; } }


	    // Number of frames on sprite sheet
	    public int NumberOfFrames { get { return (sheetSize.X * sheetSize.Y); } }
#endregion

	#region GetPositionData/setters

		// Width of a frame
		public float Width { get { return frameSize.X; } }


		// Height of a frame
		public float Height { get { return frameSize.Y; } }


		// Position
		public Vector2 Position
		{
			set { position = value; }
			get { return position; }
		}
	#endregion

	#region ModifierMethods
	    /// <summary>
	    /// Multiplies the current speed, so calls compound: 0.5 twice leaves a quarter; ResetSpeed
	    /// undoes all of them at once.
	    /// </summary>
	    public void ModifySpeed(float modifier)
	    {
		    speed *= modifier;
	    }
	    
	    
	    public void ResetSpeed()
	    {
		    speed = originalSpeed;
	    }

	    /// <summary>
	    /// Compounds like ModifySpeed and refreshes the cached collision offset so collisionRect
	    /// tracks the new size.
	    /// </summary>
	    public void ModifyScale(float modifier)
	    {
		    scale *= modifier;
		    collisionOffsetXscale = (int) (collisionOffset*scale);
	    }

	    
	    public void ResetScale()
	    {
		    scale = originalScale;
		    collisionOffsetXscale = (int) (collisionOffset*scale);
	    }

	    
	    /// <summary>
	    /// Sets an explicit scale without changing originalScale.
	    /// </summary>
	    public void ResetScale(float scale)
	    {
		    this.scale = scale;
		    collisionOffsetXscale = (int) (collisionOffset*scale);
	    }


	    public void Hide()
	    {
		    // Only alpha changes, so Show brings back the earlier tint; IsVisible reads the same
		    // alpha.
		    colour = new Color(colour.R, colour.G, colour.B, (byte)0);
	    }

	    
	    public void Show()
	    {
		    colour = new Color(colour.R, colour.G, colour.B, (byte)255);
	    }
	    

	    public bool IsVisible()
	    {
		    return colour.A > 0;
	    }


	    public void SetAlpha(byte alpha)
	    {
		    colour = new Color(colour.R, colour.G, colour.B, alpha); 
	    }
	#endregion

	#region Bounds Tests

	    public bool IsOutOfBounds(Rectangle clientRect)
	    {
		    // Uses the unscaled frame size and the client Width and Height as far edges: with
		    // 32-pixel frames, X = -33 is out but X = -32 is not, and X just past Width is out; Y
		    // works the same way.
		    if (position.X < -frameSize.X || position.X > clientRect.Width || position.Y < -frameSize.Y
		        || position.Y > clientRect.Height)
		    {
			    return true;
		    }
		    return false;
	    }


	    public bool IsFullyInBounds(Rectangle clientRect)
	    {
		    // Inclusive test that the whole unscaled frame lies inside the rectangle's edges.
		    if (position.X >= clientRect.Left && position.X + frameSize.X <= clientRect.Right && position.Y >= clientRect.Top
		        && position.Y + frameSize.Y <= clientRect.Bottom)
			    return true;
		    return false;
	    }


	    public bool HasReachedBounds(Rectangle clientRect)
	    {
		    // Uses the scaled frame size: for an 800-wide area at Left 0 with 64-pixel frames at
		    // scale 0.5, X above 768 or below 0 counts as reached; the Y test mirrors this.
		    if (position.X < clientRect.Left || position.X > clientRect.Left + clientRect.Width - (frameSize.X*scale)
		        || position.Y < clientRect.Top || position.Y > clientRect.Top + clientRect.Height - (frameSize.Y*scale)) return true;
		    return false;
	    }


	    public bool HasReachedRightBound(Rectangle clientRect)
	    {
		    // The right-edge half of HasReachedBounds on its own.
		    if (position.X > clientRect.Left + clientRect.Width - (frameSize.X*scale))
			    return true;
		    return false;
	    }


	    public bool HasReachedLeftBound(Rectangle clientRect)
	    {
		    if (position.X < clientRect.Left)
			    return true;
		    return false;
	    }
#endregion
#region Constructors
	    /// <summary>
	    /// Skips Init, so texture, frames and speed stay unset until one of the Init overloads is
	    /// called.
	    /// </summary>
	    public Sprite()
	    {
		    spriteEffects = SpriteEffects.None;
	    }

	    public Sprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
	                  Point sheetSize, Vector2 speed, int millisecondsPerFrame,string collisionCueName, int scoreValue)
	    {
		    Init(textureImage,position,frameSize,collisionOffset,currentFrame,sheetSize,speed,millisecondsPerFrame,collisionCueName,scoreValue);
	    }

	    public virtual void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
		      Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue)
	    {
		    // Resets identity, counters, scale and the animation pause so a reused sprite starts
		    // fresh; rotation, rotation origin, tint, layer depth, text, font and
		    // timeSinceLastFrame are left as they were.
		    numID = 0;
		    id = null;
		    
		    this.textureImage = textureImage;
		    this.position = position;
		    this.frameSize = frameSize;
		    this.collisionOffset = collisionOffset;
		    this.currentFrame = currentFrame;
		    this.sheetSize = sheetSize;
		    this.speed = speed;
		    this.originalSpeed = speed;
		    this.collisionCueName = collisionCueName;
		    this.millisecondsPerFrame = millisecondsPerFrame;
		    this.scoreValue = scoreValue;
		    this.scale = 1f;
		    collisionOffsetXscale = (int) (collisionOffset*scale);
		    // set updateCounter
		    updateCounter = 0;

		    spriteEffects = SpriteEffects.None;

		    pauseAnimateTime = 0;
		    isAnimatePaused = false;
		    currentAnimatePausedTime = 0;

		    origin = new Point(0, 0);
	    }

	    public virtual void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
		      Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue)
	    {
		    // Fills in the 16 ms default frame time.
		    Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, defaultMillisecondsPerFrame,collisionCueName, scoreValue);
	    }

	    public virtual void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
		      Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue, float scale)
	    {
		    // The ten-argument Init resets scale to 1, so scale and its cached offset must be set
		    // after it, not before.
		    Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, defaultMillisecondsPerFrame, collisionCueName,scoreValue);
		    this.scale = scale;
		    collisionOffsetXscale = (int) (collisionOffset*scale);
	    }

	    public Sprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
	                  Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue)
		    : this(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, defaultMillisecondsPerFrame, collisionCueName, scoreValue)
	    {
		    
	    }

		public Sprite(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
					  Point sheetSize, Vector2 speed, string collisionCueName, int scoreValue, float scale)
		{
			Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, collisionCueName,scoreValue, scale);
		}

	    #endregion

	    #region Can overrider Update and Draw sprite methods

        /// <summary>
        ///     Collision detection using the collision rectangles of both sprites
        /// </summary>
        /// <param name="sprite">Another sprite to check for a collision</param>
        /// <returns>True if the sprites have collided</returns>
        public bool HasCollided(Sprite sprite)
        {
            //Now check the intersection of rectangles.
            return sprite.collisionRect.Intersects(collisionRect);
        }

        /// <summary>
        ///     Working collision boundary
        /// </summary>
        public Rectangle collisionRect
        {
            get
            {
                //Just shy of the image width and height, this will section out a smaller nucleus from the middle of the image for the collisionRect
                var cdo2 = collisionOffset << 1;
                // Insets the frame by collisionOffset on each side, then scales: a 40 by 40 frame
                // with offset 5 at scale 2 gives a 60 by 60 box starting 10 pixels in, centred on
                // the 80 by 80 drawn sprite.
                return new Rectangle((int)(position.X + collisionOffsetXscale), (int)(position.Y + collisionOffsetXscale),
                                     (int)((frameSize.X - cdo2) * scale), (int)((frameSize.Y - cdo2) * scale));
            }
        }

	public virtual void Update(GameTime gameTime, Rectangle clientBounds)
	    {
		    // Counted on every call, paused or not, so it measures updates rather than frames
		    // shown. TimeSpan.Milliseconds is the whole-millisecond component, so a 16.67 ms tick
		    // adds 16 to timeSinceLastFrame.
		    updateCounter += 1;

		    // Update the time that has passed since last frame
		    timeSinceLastFrame += gameTime.ElapsedGameTime.Milliseconds;
		    
		    // While paused, elapsed seconds build up until pauseAnimateTime is reached; the early
		    // return keeps the last frame and skips the pause check, and because
		    // timeSinceLastFrame kept growing, the tick after the pause ends advances the frame at
		    // once.
		    if (isAnimatePaused)
		    {
				float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
				currentAnimatePausedTime += seconds;

				if (currentAnimatePausedTime >= pauseAnimateTime)
				{
					currentAnimatePausedTime = 0;
					isAnimatePaused = false;
				}
				return;
		    }
		    else if ( // Animate the sprite
			    timeSinceLastFrame > millisecondsPerFrame)
		    {
			    // The test is strictly greater: with the 16 ms default and 16 ms ticks the frame
			    // changes every second tick (16 is not over 16, 32 is). Resetting to 0 drops any
			    // surplus time.
			    timeSinceLastFrame = 0;
			    // Update to next frame
			    currentFrame.X++;
			    // Frames run left to right, then down a row, wrapping to the start: in a 4 by 2
			    // sheet (3,0) goes to (0,1) and (3,1) to (0,0).
			    if (currentFrame.X >= sheetSize.X)
			    {
				    currentFrame.X = 0;
				    currentFrame.Y++;
				    if (currentFrame.Y >= sheetSize.Y)
					    currentFrame.Y = 0;
			    }
		    }

			// CurrentFrame is X plus Y times the sheet width, so this catches the last cell of the
			// sheet and holds the animation there.
			if (pauseAnimateTime > 0 && CurrentFrame == NumberOfFrames - 1)
			{
				currentAnimatePausedTime = 0;
				isAnimatePaused = true;
			}
	    }


	    public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 pos, Color col)
	    {
		    // Truncates to whole pixels before drawing.
		    Vector2 pos2 = new Vector2((int) pos.X, (int) pos.Y);

		    // Frame (2,1) of 32 by 32 frames with origin (0,0) reads the texture at (64, 32, 32,
		    // 32).
		    Rectangle sourceRect = new Rectangle(origin.X + currentFrame.X * frameSize.X,
		                                         origin.Y + currentFrame.Y * frameSize.Y,
		                                         frameSize.X, frameSize.Y);

		    if (rotation != 0)
		    {
			    // SpriteBatch turns around the origin point and places that point at the given
			    // position, so adding the scaled rotationOrigin keeps the unrotated top-left at
			    // pos2.
			    spriteBatch.Draw(textureImage,
			                     pos2 + rotationOrigin * scale,
			                     sourceRect,
			                     col,
			                     rotation,
			                     rotationOrigin,
			                     scale,
			                     spriteEffects,
			                     layerDepth);
		    }
		    else
		    {
			    spriteBatch.Draw(textureImage,
			                     pos2,
			                     sourceRect,
			                     col,
			                     rotation,
			                     Vector2.Zero,
			                     scale,
			                     spriteEffects,
			                     layerDepth);
		    }
	    }

        

	    public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
	    {
		    Vector2 pos = new Vector2((int) position.X, (int) position.Y);

		    // If this is just a piece of text instead of a sprite
			if (spriteFont != null)
			{
				// Text mode wins whenever a font is set; the text is drawn with zero rotation and
				// the texture is skipped.
				spriteBatch.DrawString(spriteFont, text, pos, colour, 0, Vector2.Zero, scale, spriteEffects, layerDepth);
				return;	// Only one thing should be drawn
			}

			// Text didn't exist, so this is a sprite
			Rectangle sourceRect = new Rectangle(origin.X + currentFrame.X * frameSize.X,
			                                     origin.Y + currentFrame.Y * frameSize.Y,
			                                     frameSize.X, frameSize.Y);
		    // Same frame cut and rotation handling as the other Draw, but using the sprite's own
		    // position and tint.
		    if (rotation != 0)
		    {
			    spriteBatch.Draw(textureImage,
			                     pos + rotationOrigin * scale,
			                     sourceRect,
			                     colour,
			                     rotation,
			                     rotationOrigin,
			                     scale,
			                     spriteEffects,
			                     layerDepth);
		    }
		    else
		    {
			    spriteBatch.Draw(textureImage,
			                     pos,
			                     sourceRect,
			                     colour,
			                     rotation,
			                     Vector2.Zero,
			                     scale,
			                     spriteEffects,
			                     layerDepth);
		    }

		}//End Draw method
	    #endregion
    }
}
