using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class InvaderBonusLevelTests
    {
        readonly GameFixture fixture;

        public InvaderBonusLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The live invaders. Only the grid holds them, so this reads its private array, to aim
        /// at them as a player aims at what is on screen.
        /// </summary>
        static InvaderSprite[] Invaders(InvadersGrid grid)
        {
            object invaders = typeof(InvadersGrid).GetField("invaders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
            return ((InvaderSprite[,])invaders).Cast<InvaderSprite>().Where(invader => invader != null).ToArray();
        }

        void Shoot(GameLevelManager level, InvaderSprite invader)
        {
            Vector2 middle = invader.Position + new Vector2(invader.Width, invader.Height) * invader.Scale / 2;
            Assert.True(fixture.Until(() => level.PlayerBullets.Add(middle, 0.5f, 0), 1), "Could not fire");
        }

        [Fact]
        public void OnlyTheHighlightedInvaderMayBeShot()
        {
            fixture.Run(() =>
            {
                Game1 game = fixture.Game;
                GameLevelManager level;
                try
                {
                    // A skill-shot game, chosen on the main menu, is a run of invader bonus
                    // levels; the paid game starts it without the trial's purchase prompt.
                    Guide.SimulateTrialMode = false;
                    game.Options.GameType = GameplayStateManager.EnumGameType.SkillShot;
                    level = fixture.StartGame();
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                    game.Options.GameType = GameplayStateManager.EnumGameType.Normal;
                }
                InvadersGrid grid = level.InvadersGrid;
                Assert.Equal("InvaderBonusLevelManager", level.GetType().Name);
                Assert.True(level.IsBonusLevel);

                // The right one: it goes, scores, and the next one lights up.
                InvaderSprite target = Assert.Single(Invaders(grid), invader => invader.IsHighlighted);
                int remaining = grid.NumInvadersRemaining;
                int score = game.GameplayStateManager.GetScore(0);
                Shoot(level, target);
                Assert.True(fixture.Until(() => grid.NumInvadersRemaining == remaining - 1, 2), "The highlighted invader was not destroyed");
                Assert.True(game.GameplayStateManager.GetScore(0) > score);
                Assert.DoesNotContain(target, Invaders(grid));
                Assert.Single(Invaders(grid), invader => invader.IsHighlighted);
                Assert.Equal(GameLevelManager.GameState.InGame, level.CurrentGameState);

                // A wrong one stays, ends the shooting and blames the player, and the stage ends.
                Shoot(level, Invaders(grid).First(invader => !invader.IsHighlighted));
                Assert.True(fixture.Until(() => level.CurrentGameState != GameLevelManager.GameState.InGame, 2), "The wrong hit was not punished");
                Assert.Contains(level.CurrentGameState, new[] { GameLevelManager.GameState.PlayerHitStart, GameLevelManager.GameState.PlayerHit });
                Assert.Equal(0, level.LetDownPlayerIndex);
                Assert.Equal(remaining - 1, grid.NumInvadersRemaining);
                Assert.True(fixture.Until(() => level.CurrentGameState == GameLevelManager.GameState.NextLevel, 5), "The stage did not end");
            });
        }
    }
}
