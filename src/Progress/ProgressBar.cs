using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IxsaNia;

namespace Progress
{
    /// <summary>
    /// A horizontal bar filled from the left by (value - minimum) / (maximum - minimum), kept
    /// between empty and full. It draws into a batch the caller has begun: the fill with its own
    /// 1x1 white texture, the borders as BasicPrimitives outlines.
    /// </summary>
    public class ProgressBar
    {
        public float minimum;
        public float maximum;
        public float value;
        public int borderThicknessOuter;
        public int borderThicknessInner;
        public Color borderColorOuter;
        public Color borderColorInner;
        public Color fillColor;

        private Rectangle bounds;
        private Texture2D pixel;
        private BasicPrimitives border;
        private float fillAmount;
        private bool drawBackgroundAndBorders = true;
        private Color backgroundColor = Color.Black;

        /// <summary>
        /// When false only the fill is drawn, over the whole bounds; when true (the default) the
        /// outer and inner borders are drawn inside the bounds, then the background, and the fill
        /// covers what is left.
        /// </summary>
        public bool DrawBackgroundAndBorders
        {
            set { drawBackgroundAndBorders = value; }
        }

        public Rectangle BoundingRectangle
        {
            get { return bounds; }
        }

        public ProgressBar(Game game, Rectangle bounds)
        {
            this.bounds = bounds;
            pixel = new Texture2D(game.GraphicsDevice, 1, 1);
            pixel.SetData(new Color[] { Color.White });
            border = new BasicPrimitives(game.GraphicsDevice);
        }

        /// <summary>
        /// Takes the fill from the current value; Draw shows the fill as of the last Update.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            fillAmount = MathHelper.Clamp((value - minimum) / (maximum - minimum), 0.0f, 1.0f);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Rectangle inside = bounds;

            if (drawBackgroundAndBorders)
            {
                DrawBorder(spriteBatch, inside, borderThicknessOuter, borderColorOuter);
                inside.Inflate(-borderThicknessOuter, -borderThicknessOuter);
                DrawBorder(spriteBatch, inside, borderThicknessInner, borderColorInner);
                inside.Inflate(-borderThicknessInner, -borderThicknessInner);
                spriteBatch.Draw(pixel, inside, backgroundColor);
            }

            inside.Width = (int)(inside.Width * fillAmount);
            spriteBatch.Draw(pixel, inside, fillColor);
        }

        private void DrawBorder(SpriteBatch spriteBatch, Rectangle rect, int thickness, Color colour)
        {
            border.Colour = colour;
            border.Thickness = thickness;
            border.CreateSquare(new Vector2(rect.Left, rect.Top), new Vector2(rect.Right, rect.Bottom));
            border.RenderSquarePrimitive(spriteBatch);
        }
    }
}
