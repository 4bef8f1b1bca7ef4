using Basic2DParticleSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class Basic2DParticleSystemTests
    {
        readonly GameFixture fixture;

        public Basic2DParticleSystemTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static void Step(Emitter emitter, int times)
        {
            for (int i = 0; i < times; i++)
                emitter.Update(0.1f);
        }

        /// <summary>
        /// ParticlesManager takes a finished emitter from its pool again and, as its particles
        /// are allocated, inits it without allocating: the burst runs again and finishes.
        /// </summary>
        [Fact]
        public void AnEmitterInitedAgainWithoutAllocatingRunsAndFinishes()
        {
            Emitter emitter = new Emitter(null, Vector2.Zero, 1f, 10, Color.White);
            Step(emitter, 12);
            Assert.True(emitter.Finished);

            emitter.Init(null, Vector2.Zero, 1f, 10, false, Color.White);
            Step(emitter, 5);
            Assert.False(emitter.Finished);
            Step(emitter, 7);
            Assert.True(emitter.Finished);
        }

        /// <summary>
        /// Velocity bounds set before Reset or Init are the ones the particles get: at most 10
        /// pixels a second, so after 0.05 s every particle is still on the emitter's spot.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParticlesMoveWithinTheVelocityBoundsSetBeforeResetOrInit(bool init)
        {
            fixture.Run(() =>
            {
                Texture2D texture = fixture.Game.Content.Load<Texture2D>("images\\particlewhite");
                Vector2 position = new Vector2(50, 50);
                Emitter emitter = new Emitter(texture, position, 5f, 50, Color.White);
                emitter.MinVelocity = -10;
                emitter.MaxVelocity = 10;
                if (init)
                    emitter.Init(texture, position, 5f, 50, true, Color.White);
                else
                    emitter.Reset();
                emitter.Update(0.05f);

                Color[] pixels = fixture.DrawPixels(100, 100, spriteBatch => emitter.Draw(spriteBatch));
                Rectangle spot = new Rectangle(49, 49, texture.Width + 2, texture.Height + 2);
                int lit = 0;
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (pixels[i] == Color.Black)
                        continue;
                    lit++;
                    Assert.True(spot.Contains(i % 100, i / 100), "A particle drawn at " + (i % 100) + "," + (i / 100));
                }
                Assert.True(lit > 0);
            });
        }
    }
}
