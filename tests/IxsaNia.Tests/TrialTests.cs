/*
 * Checks that the invader bonus pattern is always 7 in trial mode, and that paid play draws each
 * of patterns 0–20 once before wrapping.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace IxsaNia.Tests
{
    public class TrialTests
    {
        [Fact]
        public void InvaderBonusPatternIsAlways7InTrialAndEachOf21InTurnWhenPaid()
        {
            // Shuffles the patterns before any draws are made.
            GameplayStateManager.GenerateRandomBonusInvaderPatterns();
            Assert.Equal(7, GameplayStateManager.GetAndIncInvaderBonusLevelPattern());
            Assert.Equal(7, GameplayStateManager.GetAndIncInvaderBonusLevelPattern());

            try
            {
                // Paid-mode draws run here; the finally block sets trial simulation back on for
                // later tests.
                Guide.SimulateTrialMode = false;
                List<int> patterns = new List<int>();
                for (int i = 0; i < 21; i++)
                    patterns.Add(GameplayStateManager.GetAndIncInvaderBonusLevelPattern());

                // Each pattern once (the trial calls used up no slot), then it starts over.
                Assert.Equal(Enumerable.Range(0, 21), patterns.OrderBy(p => p));
                // The 22nd draw matches the first, so the order wraps back to its start.
                Assert.Equal(patterns[0], GameplayStateManager.GetAndIncInvaderBonusLevelPattern());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
