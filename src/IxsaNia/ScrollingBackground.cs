/*
 * Draws a texture that scrolls without end along one axis, optionally with a second parallax
 * texture drawn over it at its own speed. Update moves each offset by speed times elapsed seconds
 * through the offset properties, whose setters wrap the value back toward the range from 0 to the
 * texture size. Draw places one copy of each texture at minus its offset and, once that copy's far
 * edge is inside the viewport, a second copy right after it to fill the gap. The constructor used
 * decides whether a parallax texture exists and whether it is drawn by default.
 */
namespace IxsaNia
{
    #region Using Statements
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    #endregion


    public class ScrollingBackground
    {
        protected Texture2D background;
        protected Texture2D parallaxBackground;
        protected int viewportWidth;
        protected int viewportHeight;
        protected int backgroundWidth;
        protected int backgroundHeight;
        protected float backgroundOffset = 0f;
        /// <summary>
        /// Pixels per second; a negative value makes the offset fall, so the image moves toward
        /// larger X or Y. The parallax default is twice this.
        /// </summary>
        protected float backgroundScrollSpeed = -20f;
        protected int parallaxWidth;
        protected int parallaxHeight;
        protected float parallaxOffset = 0f;
        protected float parallaxScrollSpeed = -40f;
        protected bool isScrollingHorizontal;
        /// <summary>
        /// Draw passes parallaxBackground to SpriteBatch.Draw whenever this is true, so it needs an
        /// instance built with the parallax constructor.
        /// </summary>
        protected bool drawParallax;

        private Color backgroundColour = new Color(255, 255, 255);
        private Color parallaxColour = new Color(255, 255, 255);

        /// <summary>
        /// The color applied to the background texture.
        /// </summary>
        public Color BackgroundColour
        {
            set { backgroundColour = value; }
        }

        /// <summary>
        /// The color applied to the parallax texture.
        /// </summary>
        public Color ParallaxColour
        {
            set { parallaxColour = value; }
        }

        /// <summary>
        /// Set this true only on an instance built with the parallax constructor; the other
        /// constructor leaves parallaxBackground unset.
        /// </summary>
        public bool DrawParallax
        {
            set { drawParallax = value; }
        }

        public float BackgroundScrollSpeed
        {
            set { backgroundScrollSpeed = value; }
        }

        /// <summary>
        /// The number of pixels from the subject backgroundOffset to the screen.
        /// </summary>
        public float BackgroundOffset
        {
            get { return backgroundOffset; }
            // Wraps once per assignment, along the scrolling axis only. Example: height 1024,
            // offset 5, speed −100 and 0.1 s elapsed give 5 − 10 = −5, wrapped to 1019; a change
            // larger than the texture size in one step is not brought fully back into range.
            set
            {
                backgroundOffset = value;

                if (isScrollingHorizontal)
                {
                    if (backgroundOffset < 0)
                        backgroundOffset += backgroundWidth;

                    if (backgroundOffset > backgroundWidth)
                        backgroundOffset -= backgroundWidth;
                }
                else //vertical
                {
                    if (backgroundOffset < 0)
                        backgroundOffset += backgroundHeight;

                    if (backgroundOffset > backgroundHeight)
                        backgroundOffset -= backgroundHeight;

                }
            }
        }

        public float ParallaxOffset
        {
            get { return parallaxOffset; }
            // Same single wrap as BackgroundOffset, using the parallax texture's size.
            set
            {
                parallaxOffset = value;

                if (isScrollingHorizontal)
                {
                    if (parallaxOffset < 0)
                        parallaxOffset += parallaxWidth;

                    if (parallaxOffset > parallaxWidth)
                        parallaxOffset -= parallaxWidth;
                }
                else //vertical 
                {
                    if (parallaxOffset < 0)
                        parallaxOffset += parallaxHeight;

                    if (parallaxOffset > parallaxHeight)
                        parallaxOffset -= parallaxHeight;
                }
            }
        }

        /// <summary>
        /// Background only: parallaxBackground stays null and parallax drawing is off.
        /// </summary>
        public ScrollingBackground(ContentManager content, string sBackground, int viewportWidth, int viewportHeight, bool horizontal)
        {
            background = content.Load<Texture2D>(sBackground);

            backgroundWidth = background.Width;
            backgroundHeight = background.Height;
            this.viewportWidth = viewportWidth;
            this.viewportHeight = viewportHeight;
            isScrollingHorizontal = horizontal;
            this.drawParallax = false;
        }

        /// <summary>
        /// Loads both textures and turns parallax drawing on; a caller can switch it off through
        /// DrawParallax, as the high-score screen does.
        /// </summary>
        public ScrollingBackground(ContentManager content, string sBackground, string sParallaxBackground, int viewportWidth, int viewportHeight, bool horizontal)
        {
            parallaxBackground = content.Load<Texture2D>(sParallaxBackground);
            parallaxWidth = parallaxBackground.Width;
            parallaxHeight = parallaxBackground.Height;


            background = content.Load<Texture2D>(sBackground);
            backgroundWidth = background.Width;
            backgroundHeight = background.Height;
            this.viewportWidth = viewportWidth;
            this.viewportHeight = viewportHeight;
            isScrollingHorizontal = horizontal;
            this.drawParallax = true;
        }


        /// <summary>
        /// Shifts a point by the current background offset along the scrolling axis; with
        /// convertForShader it is then divided by the background size. Example, vertical: point
        /// (100, 200), offset 300 and an 800 × 1000 texture give (100, 500), then (0.125, 0.5).
        /// </summary>
        public Vector2 ClientPointToScreen(Vector2 point, bool convertForShader)
        {
            Vector2 result;

            if (isScrollingHorizontal)
            {
                result = new Vector2(point.X + backgroundOffset, point.Y);
            }
            else
            {
                result = new Vector2(point.X, point.Y + backgroundOffset);
            }
            if (convertForShader)
            {
                result = new Vector2(result.X / backgroundWidth, result.Y / backgroundHeight);
            }
            return result;
        }

        public void Update(GameTime gameTime)
        {
            BackgroundOffset += backgroundScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The parallax offset only advances while the parallax layer is being drawn.
            if (drawParallax)
            {
                ParallaxOffset += parallaxScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        /// <summary>
        /// The texture keeps its own width but is stretched to the viewport height.
        /// </summary>
        private void ScrollHorizontal(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background,
                new Rectangle(
                (int)(-1 * backgroundOffset),
                0,
                backgroundWidth,
                viewportHeight),
                backgroundColour);

            // A second copy is needed once the first no longer reaches the right edge. Example:
            // width 2048, viewport 1280 and offset 1000, which exceeds 768; the first copy covers
            // −1000 to 1048 and the second starts at 2048 − 1000 = 1048.
            if (backgroundOffset > backgroundWidth - viewportWidth)
            {
                spriteBatch.Draw(background,
                    new Rectangle(
                    (int)(backgroundWidth - backgroundOffset),
                    0,
                    backgroundWidth,
                    viewportHeight),
                    backgroundColour);
            }
        }

        private void ScrollParallaxHorizontal(SpriteBatch spriteBatch)
        {
            //background = parallax effect
            spriteBatch.Draw(parallaxBackground,
               new Rectangle(
               (int)(-1 * parallaxOffset),
               0,
               parallaxWidth,
               viewportHeight),
               parallaxColour);

            // Same gap test as ScrollHorizontal, using the parallax size and offset.
            if (parallaxOffset > parallaxWidth - viewportWidth)
            {
                spriteBatch.Draw(parallaxBackground,
                    new Rectangle(
                    (int)(parallaxWidth - parallaxOffset),
                    0,
                    parallaxWidth,
                    viewportHeight),
                    parallaxColour);
            }
        }

        /// <summary>
        /// Vertical counterpart: width stretched to the viewport, height kept, and a second copy
        /// placed below once the first ends above the bottom edge.
        /// </summary>
        private void ScrollVertical(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background,
                new Rectangle(
                0,
                (int)(-1 * backgroundOffset),
                viewportWidth,
                backgroundHeight),
                backgroundColour);

            if (backgroundOffset > backgroundHeight - viewportHeight)
            {
                spriteBatch.Draw(background,
                    new Rectangle(
                    0,
                    (int)(backgroundHeight - backgroundOffset),
                    viewportWidth,
                    backgroundHeight),
                    backgroundColour);
            }
        }

        private void ScrollParallaxVertical(SpriteBatch spriteBatch)
        {
            //background = parallax effect
            spriteBatch.Draw(parallaxBackground,
               new Rectangle(
               0,
               (int)(-1 * parallaxOffset),
               viewportWidth,
               parallaxHeight),
               parallaxColour);

            if (parallaxOffset > parallaxHeight - viewportHeight)
            {
                spriteBatch.Draw(parallaxBackground,
                    new Rectangle(
                    0,
                    (int)(parallaxHeight - parallaxOffset),
                    viewportWidth,
                    parallaxHeight),
                    parallaxColour);
            }
        }

        /// <summary>
        /// The background is drawn first so the parallax layer lands over it in the caller's batch;
        /// the caller calls Begin and End.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (isScrollingHorizontal)
            {
                ScrollHorizontal(spriteBatch);
                if (drawParallax)
                {
                    ScrollParallaxHorizontal(spriteBatch);
                }
            }
            else
            {
                ScrollVertical(spriteBatch);
                if (drawParallax)
                {
                    ScrollParallaxVertical(spriteBatch);
                }

            }
        }
    }
}
