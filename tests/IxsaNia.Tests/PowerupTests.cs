using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class PowerupTests
    {
        readonly GameFixture fixture;

        public PowerupTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Starts the power-up of a shot ball's colour, as PowerUpBalls does; the manager takes
        /// one only while the level is in play.
        /// </summary>
        PowerUpDown Collect(GameLevelManager level, string ball)
        {
            Assert.True(fixture.Until(() => level.CurrentGameState == GameLevelManager.GameState.InGame, 5));
            level.PowerupManager.AddPowerup(ball, Color.White, 0);
            return level.PowerupManager.CurrentPowerup;
        }

        [Fact]
        public void RocketsGreasedLightningAndMultiBulletsLastUntilCleanedUp()
        {
            fixture.Run(() =>
            {
                GameLevelManager level = fixture.StartGame();
                PowerUpDownManager powerups = level.PowerupManager;
                GameplayStateManager state = fixture.Game.GameplayStateManager;
                InvadersGrid grid = level.InvadersGrid;
                Assert.Equal(1, state.GetPlayerMaxNumBullets(0));
                Assert.Equal(185f, state.GetPlayerMoveSpeed(0).X);

                // Rockets: one fired under the first column flies up through all five invaders.
                PowerUpDown rockets = Collect(level, "powerupballGreen");
                Assert.Equal(PowerUpDownManager.PowerupTypes.Rockets, powerups.CurrentPowerupType);
                Assert.Equal(0, powerups.rocketsPlayerIndex);
                // Invincible, as after a respawn, so no invader shot stops play mid-flight.
                fixture.Game.Players.GetPlayerForPlayerIndex(0).IsInvincible = true;
                Assert.True(level.PlayerBullets.Add(grid.CurrentTopLeft + new Vector2(27, 5 * 65), 0.5f, 0));
                Assert.Equal(11f, level.PlayerBullets.BulletList.Single().Width);
                Assert.True(fixture.Until(() => level.PlayerBullets.NumActiveBullets == 0, 2));
                Assert.Equal(50, grid.NumInvadersRemaining);
                // The next-level screen counts one shot and five kills.
                Assert.Equal("1", fixture.Game.Stats.GetPlayerLevelFired(0).ToString());
                Assert.Equal("5", fixture.Game.Stats.GetPlayerLevelKilled(0).ToString());

                // Greased lightning ends the rockets; their clean-up and the base one both ran.
                PowerUpDown greased = Collect(level, "powerupballLightBlue");
                Assert.True(rockets.IsFinished);
                Assert.Equal(-1, powerups.rocketsPlayerIndex);
                Assert.False(powerups.IsRocketsPowerup(0));
                Assert.Equal(PowerUpDownManager.PowerupTypes.GreasedLightning, powerups.CurrentPowerupType);
                Assert.Equal(440f, state.GetPlayerMoveSpeed(0).X);

                // Any other ball gives multi bullets: ten in the air at once, with no wait.
                PowerUpDown multi = Collect(level, "powerupballDarkBlue");
                Assert.True(greased.IsFinished);
                Assert.Equal(-1, powerups.greasedLightningPlayerIndex);
                Assert.Equal(PowerUpDownManager.PowerupTypes.MultiBullets, powerups.CurrentPowerupType);
                Assert.Equal(0, powerups.multiBulletsPlayerIndex);
                Assert.Equal(10, Enumerable.Range(0, 12).Count(i => level.PlayerBullets.Add(new Vector2(600 + i * 5, 400), 0.5f, 0)));

                // When its time is up the manager cleans it up and plain shots are back.
                multi.ForceFinish();
                fixture.Frames(0.1);
                Assert.Null(powerups.CurrentPowerup);
                Assert.Equal(PowerUpDownManager.PowerupTypes.None, powerups.CurrentPowerupType);
                Assert.Equal(-1, powerups.multiBulletsPlayerIndex);
                Assert.Equal(1, state.GetPlayerMaxNumBullets(0));
            });
        }
    }
}
