using Basic2DParticleSystem;
using Microsoft.Xna.Framework;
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
    }
}
