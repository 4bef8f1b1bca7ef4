using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class DrawingTests
    {
        readonly GameFixture fixture;

        public DrawingTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Draws into a black target of the given size and returns the box of pixels drawn.
        /// </summary>
        Rectangle DrawnBox(int width, int height, Action<SpriteBatch> draw)
        {
            Color[] pixels = fixture.DrawPixels(width, height, draw);
            int left = width, top = height, right = 0, bottom = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i] == Color.Black)
                    continue;
                left = Math.Min(left, i % width);
                right = Math.Max(right, i % width + 1);
                top = Math.Min(top, i / width);
                bottom = Math.Max(bottom, i / width + 1);
            }
            return new Rectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// A half-size sprite turned half a circle about its middle, as a dive bomber turns while
        /// the teeny-weeny power-down shrinks the invaders, stays on the square it covers unturned.
        /// </summary>
        [Fact]
        public void AScaledSpriteTurnsAboutItsOwnMiddle()
        {
            fixture.Run(() =>
            {
                using (Texture2D texture = new Texture2D(fixture.Game.GraphicsDevice, 40, 40))
                {
                    Color[] white = new Color[40 * 40];
                    Array.Fill(white, Color.White);
                    texture.SetData(white);
                    AutomatedSprite sprite = new AutomatedSprite(texture, new Vector2(20, 20), new Point(40, 40), 0,
                        Point.Zero, new Point(1, 1), Vector2.Zero, null, 0, 0.5f);

                    Rectangle unturned = DrawnBox(100, 100, spriteBatch => sprite.Draw(new GameTime(), spriteBatch));
                    Assert.Equal(new Rectangle(20, 20, 20, 20), unturned);

                    sprite.Rotation = 180;
                    sprite.SetRotationOriginMiddle();
                    Assert.Equal(unturned, DrawnBox(100, 100, spriteBatch => sprite.Draw(new GameTime(), spriteBatch)));
                }
            });
        }

        /// <summary>
        /// The single-layer background fills a viewport wider than 1280 across its whole width.
        /// </summary>
        [Fact]
        public void ABackgroundFillsTheViewportItIsGiven()
        {
            fixture.Run(() =>
            {
                ScrollingBackground background = new ScrollingBackground(fixture.Game.Content,
                    @"images\starbackground1", 1600, 900, false);
                Rectangle drawn = DrawnBox(1600, 900, spriteBatch => background.Draw(spriteBatch));
                Assert.Equal(0, drawn.Left);
                Assert.Equal(1600, drawn.Right);
            });
        }
    }
}
