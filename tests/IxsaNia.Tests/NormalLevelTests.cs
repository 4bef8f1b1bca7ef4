/*
 * Plays level one of a normal game through the shared fixture, once by shooting every invader and
 * once by letting the grid land. Bullets are placed directly with PlayerBullets.Add at positions
 * worked out from the grid's current corners, and fixture.Until polls a condition while the game
 * runs.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class NormalLevelTests
    {
        readonly GameFixture fixture;

        public NormalLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The middle of the invader in cell [row, column] of the full 5 x 11 grid, found from the
        /// grid's top-left, which is cell [0, 0] while that invader lives.
        /// </summary>
        static Vector2 Cell(InvadersGrid grid, int row, int column)
        {
            // Cells are 75 apart across and 65 apart down, and 31 and 22 reach the middle of a
            // cell. For example, cell [4, 10] is at the top-left plus (781, 282).
            return grid.CurrentTopLeft + new Vector2(column * 75 + 31, row * 65 + 22);
        }

        [Fact]
        public void TheGridMarchesFiresAndWhenShotAwayClearsTheLevel()
        {
            fixture.Run(() =>
            {
                GameLevelManager level = fixture.StartGame();
                InvadersGrid grid = level.InvadersGrid;
                Assert.Equal(typeof(GameLevelManager), level.GetType());
                Assert.Equal(1, fixture.Game.GameplayStateManager.Level);
                // 55 is the full grid of 5 rows of 11.
                Assert.Equal(55, grid.NumInvadersRemaining);

                Vector2 start = grid.CurrentTopLeft;
                Assert.True(fixture.Until(() => level.InvaderBullets.NumActiveBullets > 0, 10), "No invader fired");
                fixture.Frames(0.2);
                // Once an invader has fired and 0.2 more has run, the grid's top-left must have
                // moved right from where it started.
                Assert.True(grid.CurrentTopLeft.X > start.X, "The grid did not march right");

                // Shoot them bottom-right first, so cell [0, 0] goes last.
                int fired = 0;
                Assert.True(fixture.Until(() =>
                {
                    // With n invaders left, the target is cell index n - 1: row (n - 1) / 11 and
                    // column (n - 1) % 11. So 55 aims at [4, 10], 12 aims at [1, 0] and 1 aims at
                    // [0, 0]. Going bottom-right first keeps cell [0, 0] alive, which keeps
                    // CurrentTopLeft a valid reference for Cell.
                    int n = grid.NumInvadersRemaining;
                    // Add returns false when no bullet can be fired, so fired counts only the
                    // shots that actually left.
                    if (n > 0 && level.CurrentGameState == GameLevelManager.GameState.InGame &&
                        level.PlayerBullets.Add(Cell(grid, (n - 1) / 11, (n - 1) % 11), 0.5f, 0))
                        fired++;
                    return grid.NumInvadersRemaining == 0;
                }, 30), "The grid was not cleared");
                Assert.Equal(0, grid.NumInvadersRemaining);
                Assert.Contains(level.CurrentGameState, new[] { GameLevelManager.GameState.NextLevelStart, GameLevelManager.GameState.NextLevel });
                Assert.True(fixture.Game.GameplayStateManager.GetScore(0) > 0);

                // The counts the next-level screen shows: every shot hit.
                Stats stats = fixture.Game.Stats;
                // The stats are compared as text, so their numeric type does not matter; shots
                // fired must equal the count above.
                Assert.Equal(fired.ToString(), stats.GetPlayerLevelFired(0).ToString());
                Assert.Equal("55", stats.GetPlayerLevelKilled(0).ToString());
                // The accuracy is 100 because every shot killed an invader.
                Assert.Equal("100", stats.GetPlayerLevelHitAccuracy(0).ToString());

                Assert.True(fixture.Until(() => fixture.Top.GetType().Name == "NextLevelScreen", 10), "No next-level screen");
                Assert.False(fixture.Game.IsGameOver);
            });
        }

        [Fact]
        public void InvadersReachingMaxYPosEndTheGame()
        {
            fixture.Run(() =>
            {
                GameLevelManager level = fixture.StartGame();
                InvadersGrid grid = level.InvadersGrid;

                // One step down from here lands them.
                float bottom = grid.CurrentBottomRight.Y;
                // The limit is one pixel below the grid's current bottom edge, so the next step
                // down goes past it.
                grid.MaxYPos = (int)bottom + 1;
                Assert.True(fixture.Until(() => level.CurrentGameState != GameLevelManager.GameState.InGame, 15), "The grid did not land");
                // The landing step moved the grid down exactly 20 pixels.
                Assert.Equal(bottom + 20, grid.CurrentBottomRight.Y);
                Assert.Contains(level.CurrentGameState, new[] { GameLevelManager.GameState.GameOverStart, GameLevelManager.GameState.GameOver });

                Assert.True(fixture.Until(() => fixture.Game.IsGameOver, 10), "The game did not end");
                // The player still has lives, so the game ended because the grid landed and not
                // because lives ran out.
                Assert.True(fixture.Game.GameplayStateManager.GetNumLivesRemaining(0) > 0);
            });
        }
    }
}
