using System;
using System.IO;
using EasyStorage;
using Xunit;

namespace IxsaNia.Tests
{
    /// <summary>
    /// Options and high scores saved through the save device as Game1 wires it, into a data
    /// folder of the test's own (XDG_DATA_HOME).
    /// </summary>
    public class SavingTests : IDisposable
    {
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "ixsania-tests-" + Guid.NewGuid().ToString("N"));
        readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public SavingTests()
        {
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Directory.Delete(dataFolder, true);
        }

        // One run of the game: a new device, selected as Game1.Update does.
        static SharedSaveDevice NewRunDevice()
        {
            SharedSaveDevice device = new SharedSaveDevice();
            device.PromptForDevice();
            return device;
        }

        [Fact]
        public void AChangedOptionSurvivesIntoTheNextRun()
        {
            SharedSaveDevice device = NewRunDevice();
            Options options = new Options();
            options.Initialize(device);
            Assert.True(options.IsMusicOn);
            options.CycleMusicValue();
            options.ClientPercent = 5;
            options.GameType = GameplayStateManager.EnumGameType.Blaster;
            options.SaveOptions(device);

            Options next = new Options();
            next.Initialize(NewRunDevice());
            Assert.True(next.CanSave);
            Assert.False(next.IsMusicOn);
            Assert.Equal(5, next.ClientPercent);
            // The game type is not saved: every run starts on Normal.
            Assert.Equal(GameplayStateManager.EnumGameType.Normal, next.GameType);
        }

        [Fact]
        public void ASavedHighScoreTableIsReadBackInTheNextRun()
        {
            SharedSaveDevice device = NewRunDevice();
            HighScores scores = new HighScores();
            scores.Initialize(device);
            Assert.True(scores.CheckAndUpdateMainHighScore(600000, "ACE", 12, "HARD"));
            scores.SaveMainHighScores(device);

            HighScores next = new HighScores();
            next.Initialize(NewRunDevice());
            Assert.True(next.CanSave);
            Assert.Equal("ACE", next.mainGameHighScores.PlayerName[0]);
            Assert.Equal(600000, next.mainGameHighScores.Score[0]);
            Assert.Equal("ZAPMASTER", next.mainGameHighScores.PlayerName[1]);
            // The lowest entry, which a new score must beat, comes from the saved table too.
            Assert.False(next.IsNewMainHighScore(130000, "", 1, ""));
            Assert.True(next.IsNewMainHighScore(130001, "", 1, ""));
        }

        /// <summary>
        /// The main table's file is there from an earlier run, but the Blaster table's can't be
        /// written (a folder stands in its place), so saving turns off: every table still has its
        /// ten entries.
        /// </summary>
        [Fact]
        public void WhenALaterTableCannotBeSavedTheMainTableIsStillFilled()
        {
            new HighScores().Initialize(NewRunDevice());
            string blaster = Path.Combine(dataFolder, "Krazy Alienz", "blaster_highscores.xml");
            File.Delete(blaster);
            Directory.CreateDirectory(blaster);

            HighScores scores = new HighScores();
            scores.Initialize(NewRunDevice());

            Assert.False(scores.CanSave);
            Assert.Equal(10, scores.mainGameHighScores.Count);
            Assert.Equal(8000, scores.blasterBonusHighScores.Score[0]);
            Assert.True(scores.CheckAndUpdateMainHighScore(600000, "ACE", 12, "HARD"));
        }

        /// <summary>
        /// blocked: a file stands where the save container should be, so saving throws;
        /// corrupt: the save files hold no XML (a half-written save), so loading throws.
        /// </summary>
        [Theory]
        [InlineData("blocked")]
        [InlineData("corrupt")]
        public void WhenTheDeviceThrowsSavingTurnsOffAndTheGameKeepsItsDefaults(string fault)
        {
            string container = Path.Combine(dataFolder, "Krazy Alienz");
            if (fault == "blocked")
            {
                File.WriteAllText(container, "");
            }
            else
            {
                Directory.CreateDirectory(container);
                foreach (string file in new[] { "options.xml", "highscores.xml", "blaster_highscores.xml", "skill_highscores.xml" })
                    File.WriteAllText(Path.Combine(container, file), "<");
            }
            SharedSaveDevice device = NewRunDevice();

            Options options = new Options();
            options.Initialize(device);
            HighScores scores = new HighScores();
            scores.Initialize(device);

            Assert.False(options.CanSave);
            Assert.False(scores.CanSave);
            Assert.True(options.IsMusicOn);
            Assert.Equal(10, options.ClientPercent);
            Assert.Equal(500000, scores.mainGameHighScores.Score[0]);
            Assert.Equal(8000, scores.blasterBonusHighScores.Score[0]);
            Assert.Equal(4000, scores.skillShotBonusHighScores.Score[0]);
            Assert.True(scores.CheckAndUpdateMainHighScore(600000, "ACE", 12, "HARD"));

            // Later saves are skipped without an error.
            options.SaveOptions(device);
            scores.SaveMainHighScores(device);
        }
    }
}
