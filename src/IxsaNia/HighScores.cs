/*
 * Keeps three ten-row high-score tables (main, blaster bonus, skill-shot bonus) and moves them to
 * and from a save device as XML. Initialize first writes default tables for any missing file, then
 * loads each table. Once any save or load has failed it falls back to in-memory defaults, because
 * a failure sets canSave to false. The device calls back with only a stream, so the table to write
 * or the one just read passes through the currentDataToSave and currentDataLoaded fields. Each
 * table keeps a cached lowest score: a score that beats it is inserted at its rank and the last
 * row dropped, and the table is written back only when a Save method is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using IxsaNia;
using System.Xml.Serialization;
using System.IO;
using EasyStorage;

namespace IxsaNia
{
    public class HighScores
    {
        /// <summary>
        /// One table as parallel arrays indexed by rank, row 0 holding the highest score.
        /// XmlSerializer writes its public fields. A default-constructed value has null arrays and
        /// Count 0; the int constructor allocates all four arrays at that length.
        /// </summary>
        [Serializable]
        public struct HighScoreData
        {
            public string[] PlayerName;
            public int[] Score;
            public int[] Level;

            public string[] Difficulty;

            /// <summary>
            /// Bounds the insertion loops; Initialize and the update methods read Score[9]
            /// directly, so a table needs at least ten rows whatever Count says.
            /// </summary>
            public int Count;

            public HighScoreData(int count)
            {
                PlayerName = new string[count];
                Score = new int[count];
                Level = new int[count];
                Difficulty = new string[count];

                Count = count;
            }
        }

        /// <summary>
        /// Row count of the default tables.
        /// </summary>
        private const int numHighscores = 10;
        private const string theContainerName = "Krazy Alienz";
        readonly public string MainHighScoresFilename = "highscores.xml";
        readonly public string BlasterBonusHighScoresFilename = "blaster_highscores.xml";
        readonly public string SkillShotBonusHighScoresFilename = "skill_highscores.xml";

        public HighScoreData mainGameHighScores;
        public HighScoreData blasterBonusHighScores;
        public HighScoreData skillShotBonusHighScores;

        /// <summary>
        /// Cached tenth-place score of each table; a new score has to be strictly greater to get
        /// in. With the main defaults this is 1200, so 1200 doesn't qualify and 1201 does.
        /// </summary>
        private int lowestMainGameHighScore;
        private int lowestBlasterBonusHighScore;
        private int lowestSkillShotBonusHighScore;

        /// <summary>
        /// Set by the matching CheckAndUpdate method when a score gets in; only Init, also run by
        /// the constructor, sets them back to false.
        /// </summary>
        public bool isNewMainGameHighScore;
        public bool isNewBlasterBonusHighScore;
        public bool isNewSkillShotBonusHighScore;

        /// <summary>
        /// One serializer for all three tables, used by both the save and load callbacks.
        /// </summary>
        private XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
        /// <summary>
        /// Starts true; an exception during a save, a load or an Init method sets it false. After
        /// that SaveHighScores does nothing and Initialize keeps defaults in memory. Only the
        /// CanSave setter turns it back on.
        /// </summary>
        private bool canSave = true;
        public bool CanSave
        {
            get { return canSave;  }
            set { canSave = value; }
        }

        /// <summary>
        /// The device's Save and Load hand their callback only a stream, so the table travels
        /// through these fields.
        /// </summary>
        HighScoreData currentDataToSave;
        HighScoreData currentDataLoaded;

        public HighScores()
        {
            Init();
        }

        public void Init()
        {
            isNewMainGameHighScore = false;
            isNewBlasterBonusHighScore = false;
            isNewSkillShotBonusHighScore = false;
        }

        /// <summary>
        /// Writes the table only while canSave holds. Any exception is swallowed and saving is
        /// turned off, and the method returns nothing either way.
        /// </summary>
        public void SaveHighScores(HighScoreData data, ISaveDevice saveDevice,
                                string containerName, string fileName)
        {
            if (canSave)
            {
                try
                {
                    // Must be set before the device call, because the callback reads it when it
                    // gets the stream.
                    currentDataToSave = data;
                    saveDevice.Save(containerName, fileName, EasySaveHighScores);
                }
                catch
                {
                    canSave = false;
                }
            }
        }

       
        private void EasySaveHighScores(Stream stream)
        {
            serializer.Serialize(stream, currentDataToSave);
        }

        public HighScoreData LoadHighScores(ISaveDevice saveDevice,
                                string containerName, string fileName)
        {
            // Reset before the load so that, if the callback never runs, the caller gets an empty
            // table rather than one left from an earlier load.
            currentDataLoaded = new HighScoreData();

            try
            {
                saveDevice.Load(containerName, fileName, EasyLoadHighScores);
                return currentDataLoaded;
            }
            catch
            {
                // On failure the method returns a table with null arrays and Count 0; Initialize
                // puts the defaults in its place.
                currentDataLoaded = new HighScoreData();
                // This also turns off loading for the tables Initialize has not loaded yet.
                canSave = false;
                return currentDataLoaded;
            }
        }
        private void EasyLoadHighScores(Stream stream)
        {
            // XmlSerializer throws when the stream doesn't hold XML that fits HighScoreData.
            currentDataLoaded = (HighScoreData)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Builds the ten default rows when saving is off or the file is absent. With saving on,
        /// the defaults are only written to the device, leaving mainGameHighScores for Initialize's
        /// load to fill; with saving off they go straight into the field. When the file exists and
        /// saving is on, nothing happens here.
        /// </summary>
        private void InitMainHighScores(string containerName, string fileName, ISaveDevice saveDevice)
        {
            HighScoreData data = new HighScoreData();
            try
            {
                // Thanks to the short-circuit, FileExists is not called once canSave is false, so
                // the device isn't touched again after a failure.
                if (!canSave || !saveDevice.FileExists(containerName, fileName))
                {
                    data = new HighScoreData(numHighscores);

                    // Default rows are in strictly descending score order, which the insertion
                    // search in the update methods relies on.
                    data.PlayerName[0] = "ZAPMASTER";
                    data.Level[0] = 10;
                    data.Score[0] = 500000;
                    data.Difficulty[0] = "NORMAL";

                    data.PlayerName[1] = "BLIPSTER";
                    data.Level[1] = 10;
                    data.Score[1] = 400000;
                    data.Difficulty[1] = "NORMAL";

                    data.PlayerName[2] = "Nova";
                    data.Level[2] = 9;
                    data.Score[2] = 350000;
                    data.Difficulty[2] = "NORMAL";

                    data.PlayerName[3] = "Orbit";
                    data.Level[3] = 7;
                    data.Score[3] = 320000;
                    data.Difficulty[3] = "NORMAL";

                    data.PlayerName[4] = "Comet";
                    data.Level[4] = 1;
                    data.Score[4] = 300000;
                    data.Difficulty[4] = "NORMAL";

                    data.PlayerName[5] = "Pixel";
                    data.Level[5] = 1;
                    data.Score[5] = 250000;
                    data.Difficulty[5] = "NORMAL";

                    data.PlayerName[6] = "Quasar";
                    data.Level[6] = 1;
                    data.Score[6] = 200000;
                    data.Difficulty[6] = "NORMAL";

                    data.PlayerName[7] = "Nebula";
                    data.Level[7] = 1;
                    data.Score[7] = 150000;
                    data.Difficulty[7] = "NORMAL";

                    data.PlayerName[8] = "Rocket";
                    data.Level[8] = 1;
                    data.Score[8] = 130000;
                    data.Difficulty[8] = "NORMAL";

                    data.PlayerName[9] = "Meteor";
                    data.Level[9] = 1;
                    data.Score[9] = 1200;
                    data.Difficulty[9] = "NORMAL";

                    // save it to the device.
                    if (canSave)
                    {
                        // SaveHighScores catches its own exceptions, so a failed write shows only
                        // as canSave turning false. Initialize sees that and reruns this method,
                        // which then fills the field.
                        SaveHighScores(data, saveDevice, containerName, fileName);
                    }
                    else
                    {
                        mainGameHighScores = data;
                    }
                }
            }
            catch
            {
                // Reached by an exception from FileExists or from building the table; the same
                // defaults go into memory and saving is turned off.
                data = new HighScoreData(numHighscores);

                data.PlayerName[0] = "ZAPMASTER";
                data.Level[0] = 10;
                data.Score[0] = 500000;
                data.Difficulty[0] = "NORMAL";

                data.PlayerName[1] = "BLIPSTER";
                data.Level[1] = 10;
                data.Score[1] = 400000;
                data.Difficulty[1] = "NORMAL";

                data.PlayerName[2] = "Nova";
                data.Level[2] = 9;
                data.Score[2] = 350000;
                data.Difficulty[2] = "NORMAL";

                data.PlayerName[3] = "Orbit";
                data.Level[3] = 7;
                data.Score[3] = 320000;
                data.Difficulty[3] = "NORMAL";

                data.PlayerName[4] = "Comet";
                data.Level[4] = 1;
                data.Score[4] = 300000;
                data.Difficulty[4] = "NORMAL";

                data.PlayerName[5] = "Pixel";
                data.Level[5] = 1;
                data.Score[5] = 250000;
                data.Difficulty[5] = "NORMAL";

                data.PlayerName[6] = "Quasar";
                data.Level[6] = 1;
                data.Score[6] = 200000;
                data.Difficulty[6] = "NORMAL";

                data.PlayerName[7] = "Nebula";
                data.Level[7] = 1;
                data.Score[7] = 150000;
                data.Difficulty[7] = "NORMAL";

                data.PlayerName[8] = "Rocket";
                data.Level[8] = 1;
                data.Score[8] = 130000;
                data.Difficulty[8] = "NORMAL";

                data.PlayerName[9] = "Meteor";
                data.Level[9] = 1;
                data.Score[9] = 1200;
                data.Difficulty[9] = "NORMAL";

                mainGameHighScores = data;
                canSave = false;
            }
        }
        /// <summary>
        /// Same steps as InitMainHighScores, for the blaster-bonus file, with default scores from
        /// 8000 down to 700.
        /// </summary>
        private void InitBlasterBonusHighScores(string containerName, string fileName, ISaveDevice saveDevice)
        {
            HighScoreData data = new HighScoreData();
            try
            {
                // With saving on and the file present this does nothing, and Initialize's load
                // supplies the table.
                if (!canSave || !saveDevice.FileExists(containerName, fileName))
                {
                    data = new HighScoreData(numHighscores);

                    data.PlayerName[0] = "ZAPMASTER";
                    data.Level[0] = 10;
                    data.Score[0] = 8000;
                    data.Difficulty[0] = "NORMAL";

                    data.PlayerName[1] = "BLIPSTER";
                    data.Level[1] = 10;
                    data.Score[1] = 7000;
                    data.Difficulty[1] = "NORMAL";

                    data.PlayerName[2] = "CAPT. ZED";
                    data.Level[2] = 9;
                    data.Score[2] = 6000;
                    data.Difficulty[2] = "NORMAL";

                    data.PlayerName[3] = "Laser";
                    data.Level[3] = 7;
                    data.Score[3] = 5000;
                    data.Difficulty[3] = "NORMAL";

                    data.PlayerName[4] = "Photon";
                    data.Level[4] = 1;
                    data.Score[4] = 4000;
                    data.Difficulty[4] = "NORMAL";

                    data.PlayerName[5] = "Vortex";
                    data.Level[5] = 1;
                    data.Score[5] = 3000;
                    data.Difficulty[5] = "NORMAL";

                    data.PlayerName[6] = "Galaxy";
                    data.Level[6] = 1;
                    data.Score[6] = 1000;
                    data.Difficulty[6] = "NORMAL";

                    data.PlayerName[7] = "Saturn";
                    data.Level[7] = 1;
                    data.Score[7] = 900;
                    data.Difficulty[7] = "NORMAL";

                    data.PlayerName[8] = "Lunar";
                    data.Level[8] = 1;
                    data.Score[8] = 800;
                    data.Difficulty[8] = "NORMAL";

                    data.PlayerName[9] = "Astro";
                    data.Level[9] = 1;
                    data.Score[9] = 700;
                    data.Difficulty[9] = "NORMAL";

                    // save it to the device.
                    if (canSave)
                    {
                        // On success the field stays unset here; Initialize reads the rows back
                        // from the file just written.
                        SaveHighScores(data, saveDevice, containerName, fileName);
                    }
                    else
                    {
                        blasterBonusHighScores = data;
                    }
                }
            }
            catch
            {
                // Same fallback as the main table: defaults in memory and no further saving.
                data = new HighScoreData(numHighscores);

                data.PlayerName[0] = "ZAPMASTER";
                data.Level[0] = 10;
                data.Score[0] = 8000;
                data.Difficulty[0] = "NORMAL";

                data.PlayerName[1] = "BLIPSTER";
                data.Level[1] = 10;
                data.Score[1] = 7000;
                data.Difficulty[1] = "NORMAL";

                data.PlayerName[2] = "CAPT. ZED";
                data.Level[2] = 9;
                data.Score[2] = 6000;
                data.Difficulty[2] = "NORMAL";

                data.PlayerName[3] = "Laser";
                data.Level[3] = 7;
                data.Score[3] = 5000;
                data.Difficulty[3] = "NORMAL";

                data.PlayerName[4] = "Photon";
                data.Level[4] = 1;
                data.Score[4] = 4000;
                data.Difficulty[4] = "NORMAL";

                data.PlayerName[5] = "Vortex";
                data.Level[5] = 1;
                data.Score[5] = 3000;
                data.Difficulty[5] = "NORMAL";

                data.PlayerName[6] = "Galaxy";
                data.Level[6] = 1;
                data.Score[6] = 1000;
                data.Difficulty[6] = "NORMAL";

                data.PlayerName[7] = "Saturn";
                data.Level[7] = 1;
                data.Score[7] = 900;
                data.Difficulty[7] = "NORMAL";

                data.PlayerName[8] = "Lunar";
                data.Level[8] = 1;
                data.Score[8] = 800;
                data.Difficulty[8] = "NORMAL";

                data.PlayerName[9] = "Astro";
                data.Level[9] = 1;
                data.Score[9] = 700;
                data.Difficulty[9] = "NORMAL";

                blasterBonusHighScores = data;
                canSave = false;
            }
        }
        /// <summary>
        /// Same steps as InitMainHighScores, for the skill-shot file, with default scores from 4000
        /// down to 400.
        /// </summary>
        private void InitSkillShotBonusHighScores(string containerName, string fileName, ISaveDevice saveDevice)
        {          
            HighScoreData data = new HighScoreData();
            try
            {
                if (!canSave || !saveDevice.FileExists(containerName, fileName))
                {
                    data = new HighScoreData(numHighscores);

                    data.PlayerName[0] = "ZAPMASTER";
                    data.Level[0] = 10;
                    data.Score[0] = 4000;
                    data.Difficulty[0] = "NORMAL";

                    data.PlayerName[1] = "BLIPSTER";
                    data.Level[1] = 10;
                    data.Score[1] = 3000;
                    data.Difficulty[1] = "NORMAL";

                    data.PlayerName[2] = "CAPT. ZED";
                    data.Level[2] = 9;
                    data.Score[2] = 2000;
                    data.Difficulty[2] = "NORMAL";

                    data.PlayerName[3] = "Laser";
                    data.Level[3] = 7;
                    data.Score[3] = 1000;
                    data.Difficulty[3] = "NORMAL";

                    data.PlayerName[4] = "Photon";
                    data.Level[4] = 1;
                    data.Score[4] = 900;
                    data.Difficulty[4] = "NORMAL";

                    data.PlayerName[5] = "Vortex";
                    data.Level[5] = 1;
                    data.Score[5] = 800;
                    data.Difficulty[5] = "NORMAL";

                    data.PlayerName[6] = "Galaxy";
                    data.Level[6] = 1;
                    data.Score[6] = 700;
                    data.Difficulty[6] = "NORMAL";

                    data.PlayerName[7] = "Saturn";
                    data.Level[7] = 1;
                    data.Score[7] = 600;
                    data.Difficulty[7] = "NORMAL";

                    data.PlayerName[8] = "Lunar";
                    data.Level[8] = 1;
                    data.Score[8] = 500;
                    data.Difficulty[8] = "NORMAL";

                    data.PlayerName[9] = "Astro";
                    data.Level[9] = 1;
                    data.Score[9] = 400;
                    data.Difficulty[9] = "NORMAL";

                    // save it to the device.
                    if (canSave)
                    {
                        // As above, a failed write only clears canSave, and Initialize's rerun
                        // then fills the field.
                        SaveHighScores(data, saveDevice, containerName, fileName);
                    }
                    else
                    {
                        skillShotBonusHighScores = data;
                    }
                }
            }
            catch
            {
                // Exception path: defaults go straight into the field and saving stays off.
                data = new HighScoreData(numHighscores);

                data.PlayerName[0] = "ZAPMASTER";
                data.Level[0] = 10;
                data.Score[0] = 4000;
                data.Difficulty[0] = "NORMAL";

                data.PlayerName[1] = "BLIPSTER";
                data.Level[1] = 10;
                data.Score[1] = 3000;
                data.Difficulty[1] = "NORMAL";

                data.PlayerName[2] = "CAPT. ZED";
                data.Level[2] = 9;
                data.Score[2] = 2000;
                data.Difficulty[2] = "NORMAL";

                data.PlayerName[3] = "Laser";
                data.Level[3] = 7;
                data.Score[3] = 1000;
                data.Difficulty[3] = "NORMAL";

                data.PlayerName[4] = "Photon";
                data.Level[4] = 1;
                data.Score[4] = 900;
                data.Difficulty[4] = "NORMAL";

                data.PlayerName[5] = "Vortex";
                data.Level[5] = 1;
                data.Score[5] = 800;
                data.Difficulty[5] = "NORMAL";

                data.PlayerName[6] = "Galaxy";
                data.Level[6] = 1;
                data.Score[6] = 700;
                data.Difficulty[6] = "NORMAL";

                data.PlayerName[7] = "Saturn";
                data.Level[7] = 1;
                data.Score[7] = 600;
                data.Difficulty[7] = "NORMAL";

                data.PlayerName[8] = "Lunar";
                data.Level[8] = 1;
                data.Score[8] = 500;
                data.Difficulty[8] = "NORMAL";

                data.PlayerName[9] = "Astro";
                data.Level[9] = 1;
                data.Score[9] = 400;
                data.Difficulty[9] = "NORMAL";

                skillShotBonusHighScores = data;
                canSave = false;
            }
        }

        /// <summary>
        /// The order matters. All three Init calls run before any load, so a failure in one turns
        /// off loading for the rest. A table that a failed save or load left unset is then given
        /// its defaults in memory by running its Init again with saving off.
        /// </summary>
        public virtual void Initialize(ISaveDevice saveDevice)
        {
            InitMainHighScores(theContainerName, MainHighScoresFilename, saveDevice);
            InitBlasterBonusHighScores(theContainerName, BlasterBonusHighScoresFilename, saveDevice);
            InitSkillShotBonusHighScores(theContainerName, SkillShotBonusHighScoresFilename, saveDevice);

            // Loads only while every earlier step has succeeded.
            if (canSave)
            {
                mainGameHighScores = LoadHighScores(saveDevice, theContainerName, MainHighScoresFilename);
            }
            // Checked again rather than with else: a failed load just above clears canSave, and
            // this rerun of the Init method then puts the defaults in place of the empty table.
            if (!canSave)
            {
                InitMainHighScores(theContainerName, MainHighScoresFilename, saveDevice);
            }
            // Throws IndexOutOfRangeException if the loaded table has fewer than ten scores.
            lowestMainGameHighScore = mainGameHighScores.Score[9];

            // A failure while loading the main table also skips this load, so the blaster table
            // falls back to defaults.
            if (canSave)
            {
                blasterBonusHighScores = LoadHighScores(saveDevice, theContainerName, BlasterBonusHighScoresFilename);
            }
            if (!canSave)
            {
                InitBlasterBonusHighScores(theContainerName, BlasterBonusHighScoresFilename, saveDevice);
            }
            // Same ten-row requirement as the main table.
            lowestBlasterBonusHighScore = blasterBonusHighScores.Score[9];

            if (canSave)
            {
                // Skipped after any earlier failure, leaving the rerun below to supply defaults.
                skillShotBonusHighScores = LoadHighScores(saveDevice, theContainerName, SkillShotBonusHighScoresFilename);
            }
            if (!canSave)
            {
                InitSkillShotBonusHighScores(theContainerName, SkillShotBonusHighScoresFilename, saveDevice);
            }
            // Same ten-row requirement as the main table.
            lowestSkillShotBonusHighScore = skillShotBonusHighScores.Score[9];
        }

        /// <summary>
        /// The CheckAndUpdate methods change only memory, so a new entry is lost unless one of
        /// these Save methods is called afterwards.
        /// </summary>
        public void SaveMainHighScores(ISaveDevice saveDevice)
        {
            SaveHighScores(mainGameHighScores, saveDevice,
                               theContainerName, MainHighScoresFilename);
        }

        /// <summary>
        /// Does nothing once canSave is false.
        /// </summary>
        public void SaveBlasterBonusHighScores(ISaveDevice saveDevice)
        {
            SaveHighScores(blasterBonusHighScores, saveDevice,
                                theContainerName, BlasterBonusHighScoresFilename);
        }

        /// <summary>
        /// Does nothing once canSave is false.
        /// </summary>
        public void SaveSkillShotBonusHighScores(ISaveDevice saveDevice)
        {
            SaveHighScores(skillShotBonusHighScores, saveDevice,
                                theContainerName, SkillShotBonusHighScoresFilename);
        }

        /// <summary>
        /// Tests against the cached tenth-place score only and leaves the table unchanged; a score
        /// equal to it is not enough. CheckAndUpdateMainHighScore makes the same test before
        /// inserting.
        /// </summary>
        public bool IsNewMainHighScore(int score, string player, int level, string difficulty)
        {
            if (score > lowestMainGameHighScore)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same strict comparison against the blaster table's cached tenth-place score.
        /// </summary>
        public bool IsNewBlasterBonusHighScore(int score, string player, int level, string difficulty)
        {
            if (score > lowestBlasterBonusHighScore)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same strict comparison against the skill-shot table's cached tenth-place score.
        /// </summary>
        public bool IsNewSkillShotBonusHighScore(int score, string player, int level, string difficulty)
        {
            if (score > lowestSkillShotBonusHighScore)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With the default scores 500000, 400000, 350000 … 130000, 1200, a score of 360000 beats
        /// row 2 first. Rows 2 to 8 move down one, the 1200 row is dropped, 360000 is written at
        /// row 2, and the cached lowest becomes 130000.
        /// </summary>
        public bool CheckAndUpdateMainHighScore(int score, string player, int level, string difficulty)
        {
            if (score <= lowestMainGameHighScore)
            {
                return false;
            }

            // Set before the insert and stays true until Init is called.
            isNewMainGameHighScore = true;

            int indexToInsertNewScore = -1;
            // Finds the first row the new score beats; with rows in descending order this is its
            // rank, and on a tie it goes below the equal rows.
            for (int i = 0; i < mainGameHighScores.Count; ++i)
            {
                if (score > mainGameHighScores.Score[i])
                {
                    indexToInsertNewScore = i;
                    break;
                }
            }

            // After the early exit the loop finds a row by index 9 at the latest, provided the
            // cached lowest matches Score[9].
            if (indexToInsertNewScore > -1)
            {
                // Copies from the bottom up so each row is read before it is overwritten; the old
                // bottom row is lost.
                for (int i = mainGameHighScores.Count - 1; i > indexToInsertNewScore; --i)
                {
                    mainGameHighScores.PlayerName[i] = mainGameHighScores.PlayerName[i - 1];
                    mainGameHighScores.Score[i] = mainGameHighScores.Score[i - 1];
                    mainGameHighScores.Level[i] = mainGameHighScores.Level[i - 1];
                    mainGameHighScores.Difficulty[i] = mainGameHighScores.Difficulty[i - 1];
                }

                mainGameHighScores.PlayerName[indexToInsertNewScore] = player;
                mainGameHighScores.Score[indexToInsertNewScore] = score;
                mainGameHighScores.Level[indexToInsertNewScore] = level;
                mainGameHighScores.Difficulty[indexToInsertNewScore] = difficulty;
            }

            // Refreshes the cache from the new bottom row, so the next call compares against the
            // updated table.
            lowestMainGameHighScore = mainGameHighScores.Score[9];

            // Always true here, since the early exit returned for every other case.
            return isNewMainGameHighScore;
        }


        /// <summary>
        /// Same insertion as the main table. With the defaults 8000, 7000, 6000 … 800, 700, a score
        /// of 6500 lands at row 2, the 700 row is dropped and the cached lowest becomes 800.
        /// </summary>
        public bool CheckAndUpdateBlasterBonusHighScore(int score, string player, int level, string difficulty)
        {
            if (score <= lowestBlasterBonusHighScore)
            {
                return false;
            }

            isNewBlasterBonusHighScore = true;

            int indexToInsertNewScore = -1;
            for (int i = 0; i < blasterBonusHighScores.Count; ++i)
            {
                if (score > blasterBonusHighScores.Score[i])
                {
                    indexToInsertNewScore = i;
                    break;
                }
            }

            // The shift and write below run only when a row was beaten.
            if (indexToInsertNewScore > -1)
            {
                for (int i = blasterBonusHighScores.Count - 1; i > indexToInsertNewScore; --i)
                {
                    blasterBonusHighScores.PlayerName[i] = blasterBonusHighScores.PlayerName[i - 1];
                    blasterBonusHighScores.Score[i] = blasterBonusHighScores.Score[i - 1];
                    blasterBonusHighScores.Level[i] = blasterBonusHighScores.Level[i - 1];
                    blasterBonusHighScores.Difficulty[i] = blasterBonusHighScores.Difficulty[i - 1];
                }

                blasterBonusHighScores.PlayerName[indexToInsertNewScore] = player;
                blasterBonusHighScores.Score[indexToInsertNewScore] = score;
                blasterBonusHighScores.Level[indexToInsertNewScore] = level;
                blasterBonusHighScores.Difficulty[indexToInsertNewScore] = difficulty;
            }

            // Bottom row after the shift becomes the new bar for this table.
            lowestBlasterBonusHighScore = blasterBonusHighScores.Score[9];

            return isNewBlasterBonusHighScore;
        }

        /// <summary>
        /// Same insertion again. A tie goes below the existing row: with the defaults 4000 … 900,
        /// 800 … 400, a score of 900 is not greater than row 4's 900, so it lands at row 5 and the
        /// cached lowest becomes 500.
        /// </summary>
        public bool CheckAndUpdateSkillShotBonusHighScore(int score, string player, int level, string difficulty)
        {
            if (score <= lowestSkillShotBonusHighScore)
            {
                return false;
            }

            isNewSkillShotBonusHighScore = true;

            int indexToInsertNewScore = -1;
            for (int i = 0; i < skillShotBonusHighScores.Count; ++i)
            {
                if (score > skillShotBonusHighScores.Score[i])
                {
                    indexToInsertNewScore = i;
                    break;
                }
            }

            if (indexToInsertNewScore > -1)
            {
                // Bottom-up copy, as in the main table, dropping the old tenth row.
                for (int i = skillShotBonusHighScores.Count - 1; i > indexToInsertNewScore; --i)
                {
                    skillShotBonusHighScores.PlayerName[i] = skillShotBonusHighScores.PlayerName[i - 1];
                    skillShotBonusHighScores.Score[i] = skillShotBonusHighScores.Score[i - 1];
                    skillShotBonusHighScores.Level[i] = skillShotBonusHighScores.Level[i - 1];
                    skillShotBonusHighScores.Difficulty[i] = skillShotBonusHighScores.Difficulty[i - 1];
                }

                skillShotBonusHighScores.PlayerName[indexToInsertNewScore] = player;
                skillShotBonusHighScores.Score[indexToInsertNewScore] = score;
                skillShotBonusHighScores.Level[indexToInsertNewScore] = level;
                skillShotBonusHighScores.Difficulty[indexToInsertNewScore] = difficulty;
            }

            lowestSkillShotBonusHighScore = skillShotBonusHighScores.Score[9];

            // Always true here, as in the other two update methods.
            return isNewSkillShotBonusHighScore;
        }
    }
}
