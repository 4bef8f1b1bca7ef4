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
                ProgressBar bar = new ProgressBar(fixture.Game, new Rectangle(0, 0, 100, 4));
                bar.minimum = 0;
                bar.maximum = 10f;
                bar.fillColor = Color.White;
                bar.DrawBackgroundAndBorders = false;
                bar.value = timeRemaining;
                bar.Update(new GameTime());

                Color[] pixels = fixture.DrawPixels(100, 4, spriteBatch => bar.Draw(spriteBatch));
                Assert.Equal(filledPixels, pixels.Take(100).Count(c => c == Color.White));
            });
        }
    }
}
