/*
 * Checks start-up through the shared game fixture: which screens appear on the way to the main
 * menu, the logo and file-handling flags, the default options and high-score files written into
 * the save container, and the screen margin that Game1 takes from the stored options.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class GameStartTests
    {
        readonly GameFixture fixture;

        public GameStartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TwoLogosLeadToTheMainMenuAndTheSaveDeviceHoldsOptionsAndHighScores()
        {
            fixture.Run(() =>
            {
                Game1 game = fixture.Game;
                // Loading screens are filtered out, so the check holds however many of them appear
                // between the two logos and the menu.
                Assert.Equal(new[] { "LogoScreen", "LogoScreen", "MainMenuScreen" },
                    fixture.StartScreens.Where(name => name != "LoadingScreen"));
                Assert.True(game.isLogoFinished);
                Assert.True(game.isFileHandlingInitialised);

                // The device is the user's data folder; Options and HighScores wrote their
                // defaults into the game's container there.
                string container = Path.Combine(fixture.DataFolder, "Krazy Alienz");
                foreach (string file in new[] { game.Options.OptionsFilename, game.HighScores.MainHighScoresFilename,
                    game.HighScores.BlasterBonusHighScoresFilename, game.HighScores.SkillShotBonusHighScoresFilename })
                {
                    // Each file must exist and be non-empty; the file name is the failure message,
                    // so a failure names the file that was missing or empty.
                    Assert.True(new FileInfo(Path.Combine(container, file)).Length > 0, file);
                }
                Assert.True(game.HighScores.CanSave);

                // Game1 applies the stored margin: 10 percent of each edge leaves 0.8 of the screen.
                Assert.Equal(10f, game.Options.ClientPercent);
                // The scale is a float, so it is compared to three decimal places.
                Assert.Equal(0.8f, game.ClientScale, 3);
                Assert.Equal(128f, game.ClientLeftOffset);
            });
        }
    }
}
