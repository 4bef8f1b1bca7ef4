using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Progress;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class ProgressBarTests
    {
        readonly GameFixture fixture;

        public ProgressBarTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A power-up timer bar (no borders, as PowerUpDown makes it) fills by the time left, and is
        /// empty, not reversed, when the last frame takes the time below zero.
        /// </summary>
        [Theory]
        [InlineData(2.5f, 25)]
        [InlineData(-1f, 0)]
        public void TheTimerBarFillsByTheTimeLeft(float timeRemaining, int filledPixels)
        {
            fixture.Run(() =>
            {
                GraphicsDevice device = fixture.Game.GraphicsDevice;
                ProgressBar bar = new ProgressBar(fixture.Game, new Rectangle(0, 0, 100, 4));
                bar.minimum = 0;
                bar.maximum = 10f;
                bar.fillColor = Color.White;
                bar.DrawBackgroundAndBorders = false;
                bar.value = timeRemaining;
                bar.Update(new GameTime());

                using (RenderTarget2D target = new RenderTarget2D(device, 100, 4))
                using (SpriteBatch spriteBatch = new SpriteBatch(device))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    spriteBatch.Begin();
                    bar.Draw(spriteBatch);
                    spriteBatch.End();
                    device.SetRenderTarget(null);

                    Color[] pixels = new Color[100 * 4];
                    target.GetData(pixels);
                    Assert.Equal(filledPixels, pixels.Take(100).Count(c => c == Color.White));
                }
            });
        }
    }
}
