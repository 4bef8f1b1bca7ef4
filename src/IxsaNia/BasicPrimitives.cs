using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    /// <summary>
    /// A line or a rectangle outline, drawn Thickness pixels wide in Colour with its own 1x1 white
    /// texture, into a batch the caller has begun.
    /// </summary>
    public class BasicPrimitives
    {
        private Texture2D pixel;
        private Color colour = Color.White;
        private int thickness = 1;
        private Vector2 from;
        private Vector2 to;

        public Color Colour
        {
            set { colour = value; }
        }

        public int Thickness
        {
            set { thickness = value; }
        }

        public BasicPrimitives(GraphicsDevice graphicsDevice)
        {
            pixel = new Texture2D(graphicsDevice, 1, 1);
            pixel.SetData(new Color[] { Color.White });
        }

        public void CreateLine(Vector2 start, Vector2 end)
        {
            from = start;
            to = end;
        }

        public void CreateSquare(Vector2 topLeft, Vector2 bottomRight)
        {
            from = topLeft;
            to = bottomRight;
        }

        /// <summary>
        /// The line runs from start to end; its thickness lies to the right of that direction
        /// (below a line drawn left to right).
        /// </summary>
        public void RenderLinePrimitive(SpriteBatch spriteBatch)
        {
            Vector2 line = to - from;
            float angle = (float)Math.Atan2(line.Y, line.X);
            spriteBatch.Draw(pixel, from, null, colour, angle, Vector2.Zero, new Vector2(line.Length(), thickness), SpriteEffects.None, 0);
        }

        /// <summary>
        /// The outline lies inside the square, so its outer edge is the square itself.
        /// </summary>
        public void RenderSquarePrimitive(SpriteBatch spriteBatch)
        {
            int left = (int)from.X;
            int top = (int)from.Y;
            int width = (int)to.X - left;
            int height = (int)to.Y - top;

            spriteBatch.Draw(pixel, new Rectangle(left, top, width, thickness), colour);
            spriteBatch.Draw(pixel, new Rectangle(left, top + height - thickness, width, thickness), colour);
            spriteBatch.Draw(pixel, new Rectangle(left, top, thickness, height), colour);
            spriteBatch.Draw(pixel, new Rectangle(left + width - thickness, top, thickness, height), colour);
        }
    }
}
