/*
 * Keeps per-game state and turns the level and difficulty into tuning values for invaders, dive
 * bombers, UFOs and the player. The state covers the level, per-player lives, scores, extra-life
 * tallies and high-score notice flags, the current and next level type, and the chosen nebula and
 * background looks. Difficulty, game type and the audio and alien flags are not stored here; they
 * are read and written through theGame.Options, so changing them takes effect in every getter at
 * once. Score flows from AddScore through _AddScore and AddIncLifeTally to IncPlayerLives, with a
 * live high-score check on each addition. Almost every level-based getter reads ConstrainedLevel,
 * then scales by 1.25 for Easy or Hard, and some getters override the result while a powerup or
 * powerdown is active. Reset must follow setting game type and difficulty, and
 * GenerateRandomBonusInvaderPatterns must run before GetAndIncInvaderBonusLevelPattern hands out
 * patterns.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    public class GameplayStateManager
    {
        /// <summary>
        /// Static, so one generator is shared by every instance. It feeds the pattern shuffle, the
        /// colour and nebula picks and the plasma ball speed jitter.
        /// </summary>
        static Random rnd = new Random();

        /// <summary>
        /// After GenerateRandomBonusInvaderPatterns this holds a shuffled order of
        /// 0..NumBonusInvaderPatterns-1. Being static, the order and the read position are shared
        /// by all instances.
        /// </summary>
        static int[] arrRandomBonusInvaderPatterns = new int[GameConstants.NumBonusInvaderPatterns];
        /// <summary>
        /// Slot of the next pattern to hand out. It wraps back to 0 once it passes the end of the
        /// array.
        /// </summary>
        static int currentInvaderPatternIndex = 0;


        /// <summary>
        /// The chosen game type lives in theGame.Options; SetGameType* also pick the matching first
        /// level type.
        /// </summary>
        public enum EnumGameType { Normal, Blaster, SkillShot };
        public enum EnumLevelType { LevelNormal, LevelBonusUFO, LevelBonusInvaders };
        public enum EnumDifficulty { Easy, Normal, Hard };

        /// <summary>
        /// Starting lives used by GetNumberOfInitLives only when no case in its switches overrides
        /// it.
        /// </summary>
        const int initNumLives = 3;
        /// <summary>
        /// Reset puts the level here; note that ConstrainedLevel maps a level of 0 to 10.
        /// </summary>
        const int initLevel = 0;
        const int initScore = 0;
        /// <summary>
        /// ConstrainedLevel wraps the level into 1..levelModulus.
        /// </summary>
        const int levelModulus = 10;

        /// <summary>
        /// GetInvadersSpeed adds this once per constrained level. Example: level 3 adds 15.3.
        /// </summary>
        const float invadersSpeedModifier = 5.1f;
        /// <summary>
        /// Invader move speed while 50 or more invaders remain.
        /// </summary>
        const float invadersInitSpeed = 60.0f;
        const float invadersInitSpeedInc = 5.0f;
        /// <summary>
        /// Invader animation value while 50 or more invaders remain.
        /// </summary>
        const int invadersAnimInitSpeed = 32;
        const int invadersAnimInitSpeedDec = 2;
        /// <summary>
        /// Returned unchanged while AlienSlowdown is active, before level, sprint or difficulty are
        /// applied.
        /// </summary>
        const float invadersSlowSpeed = 10.0f;
        const int invadersSlowAnimSpeed = 100;
        /// <summary>
        /// Returned unchanged while the Rewind powerup is active, with no level or difficulty
        /// scaling.
        /// </summary>
        const float invadersRewindSpeed = 600.0f;
        const int invadersRewindAnimSpeed = 1;
        const int invadersSprintAnimSpeed = 1;
        const int invadersSlowBulletSpeed = 20;

        /// <summary>
        /// Player bullet speed outside bonus levels and multi-bullets. The -1400 used in those
        /// cases is faster in the same direction.
        /// </summary>
        const float playerBulletSpeed = -1200.0f;
        
        /// <summary>
        /// ChooseRandomNebulaImage picks an image suffix from 1 to this count.
        /// </summary>
        const int numNebulaImages = 4;
        
        /// <summary>
        /// Owner object; options, players, high scores, stats, sound and the level manager are all
        /// reached through it.
        /// </summary>
        Game1 theGame;
        /// <summary>
        /// Read by the speed and bullet getters: it triggers the bonus-invader speed cap, the
        /// UFO-level player bullet rules, the bonus move speed and the plasma speed jitter.
        /// </summary>
        EnumLevelType currentLevelType = EnumLevelType.LevelNormal;
        /// <summary>
        /// Set by the SetGameType* methods to match the chosen game type.
        /// </summary>
        EnumLevelType nextLevelType = EnumLevelType.LevelNormal;
        int level;
        /// <summary>
        /// Every per-player array is sized MaxPlayers. IsAllLivesLost reads slots 0 to 3 by index,
        /// so MaxPlayers must be at least 4.
        /// </summary>
        int[] numLivesRemaining = new int[GameConstants.MaxPlayers];
        /// <summary>
        /// Points gathered toward the next extra life. IncLifeScore is subtracted from it each time
        /// a life is awarded, so the remainder carries over.
        /// </summary>
        int[] incLifeTally = new int[GameConstants.MaxPlayers];
        int[] playerScores = new int[GameConstants.MaxPlayers];
        /// <summary>
        /// Makes the new-high-score message appear at most once per player until Reset clears it.
        /// </summary>
        bool[] playerInformedOfHighscore = new bool[GameConstants.MaxPlayers];
        /// <summary>
        /// Default player move speed, horizontal only. GetPlayerMoveSpeed returns it when no bonus
        /// level or speed powerup applies.
        /// </summary>
        Vector2 playerSpeed = new Vector2(185.0f, 0.0f);
        /// <summary>
        /// White until ChooseRandomNebulaColour runs.
        /// </summary>
        Color currentNebulaColour = Color.White;
        /// <summary>
        /// 14 entries, White first; ChooseRandomNebulaColour picks any of them with equal chance.
        /// </summary>
        Color[] nebulaColours =
        {
            Color.White,
            new Color(174, 0, 255, 50),
            new Color(255, 0, 0, 100),
            new Color(0, 101, 144, 200),
            new Color(0, 151, 33, 200),
            new Color(255, 15, 227, 100),
            new Color(255, 150, 81, 100),
            new Color(255, 106, 0, 200),
            new Color(89, 0, 255, 100),
            new Color(0, 107, 5, 150),
            new Color(70, 255, 255, 200),
            new Color(147, 255, 102, 200),
            new Color(255, 96, 104, 200),
            new Color(255, 103, 2, 200)
        };

        /// <summary>
        /// White until ChooseRandomBackgroundColour runs.
        /// </summary>
        Color currentBackgroundColour = Color.White;
        /// <summary>
        /// 11 entries, White first. The three-argument constructors give fully opaque colours.
        /// </summary>
        Color[] backgroundColours =
        {
            Color.White,
            new Color(0, 47, 43),
            new Color(135, 37, 1),
            new Color(124,0, 0),
            new Color(81, 76, 4),
            new Color(0, 38, 113),
            new Color(0, 81, 81),
            new Color(24, 81, 0),
            new Color(73, 0, 64),
            new Color(58, 6, 122),
            new Color(99, 67, 3)
        };

        /// <summary>
        /// Content asset path with suffix 1 until ChooseRandomNebulaImage runs; the doubled
        /// backslash is an escaped path separator.
        /// </summary>
        string currentNebulaImage = "images\\nebula_white_1";

        #region Constructor

        /// <summary>
        /// Stores only the game reference. The arrays already exist from their initializers, but
        /// every slot of lives and score starts at 0 until Reset or AddPlayer runs.
        /// </summary>
        public GameplayStateManager(Game1 theGame)
        {
            this.theGame = theGame;
        }

        #endregion



        #region Score Methods

        /// <summary>
        /// Points needed per extra life for the current game type. Any unlisted game type falls
        /// through to the Normal value of 100000.
        /// </summary>
        int IncLifeScore
        {
            get
            {
                switch (CurrentGameType)
                {
                    default:
                    case GameplayStateManager.EnumGameType.Normal:
                        return 100000;
                    case GameplayStateManager.EnumGameType.Blaster:
                        return 500000;
                    case GameplayStateManager.EnumGameType.SkillShot:
                        return 150000;
                }
            }
        }

        /// <summary>
        /// An index of -1 stands for no player and yields 0. Any other index outside the array
        /// throws IndexOutOfRangeException.
        /// </summary>
        public int GetNumLivesRemaining(int playerIndex)
        {
            if (playerIndex == -1)
            {
                return 0;
            }

            return numLivesRemaining[playerIndex];
        }

        /// <summary>
        /// Changes only this class's count. Unlike AddPlayer, it does not pass the value on to
        /// GameLevelManager.PlayerLives.
        /// </summary>
        public void SetNumLivesRemaining(int playerIndex, int lives)
        {
            if (playerIndex == -1)
            {
                return;
            }

            numLivesRemaining[playerIndex] = lives;
        }

        /// <summary>
        /// An index of -1 is ignored. Extra lives earned by score go through
        /// GameLevelManager.PlayerLives, not through this method.
        /// </summary>
        public void IncLives(int playerIndex)
        {
            if (playerIndex == -1)
            {
                return;
            }

            numLivesRemaining[playerIndex]++;
        }

        /// <summary>
        /// An index of -1 is ignored.
        /// </summary>
        public void DecLives(int playerIndex)
        {
            if (playerIndex == -1)
            {
                return;
            }

            // Clamps at zero, so repeated deaths never go negative and IsAllLivesLost's sum can
            // reach exactly 0.
            if (numLivesRemaining[playerIndex] > 0)
            {
                numLivesRemaining[playerIndex]--;
            }
        }

        /// <summary>
        /// True only when slots 0 to 3 are all zero. Unused slots count too, and Reset gives every
        /// slot the starting lives.
        /// </summary>
        public bool IsAllLivesLost
        {
            get
            {
                return (numLivesRemaining[0] + numLivesRemaining[1]
                    + numLivesRemaining[2] + numLivesRemaining[3]) == 0;
            }
        }

        /// <summary>
        /// Offers each in-use player's score to the main table. The |= operator evaluates its right
        /// side every time, so every player is submitted even after an earlier one has already made
        /// the table. Storage is written once at the end, and only if at least one entry changed.
        /// </summary>
        public void SaveAllNewMainHighScores()
        {
            int score = 0;
            bool isNewHigh = false;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (theGame.Players.IsPlayerInUse(i))
                {
                    score = GetScore(i);
                    isNewHigh |= theGame.HighScores.CheckAndUpdateMainHighScore(
                        score,
                        theGame.Players.GetPlayerNameForIndex(i),
                        Level,
                        GetCurrentDifficultyString());
                }
            }

            if (isNewHigh)
            {
                theGame.HighScores.SaveMainHighScores(theGame.SaveDevice);
            }
        }

        /// <summary>
        /// Same flow as SaveAllNewMainHighScores, but against the Blaster bonus table. It reads
        /// playerScores directly, which matches GetScore for any valid index.
        /// </summary>
        public void SaveAllNewBlasterBonusHighScores()
        {
            int score = 0;
            bool isNewHigh = false;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (theGame.Players.IsPlayerInUse(i))
                {
                    score = playerScores[i];
                    isNewHigh |= theGame.HighScores.CheckAndUpdateBlasterBonusHighScore(
                        score,
                        theGame.Players.GetPlayerNameForIndex(i),
                        Level,
                        GetCurrentDifficultyString());
                }
            }

            if (isNewHigh)
            {
                theGame.HighScores.SaveBlasterBonusHighScores(theGame.SaveDevice);
            }
        }

        /// <summary>
        /// Same flow again, for the SkillShot bonus table.
        /// </summary>
        public void SaveAllNewSkillShotBonusHighScores()
        {
            int score = 0;
            bool isNewHigh = false;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (theGame.Players.IsPlayerInUse(i))
                {
                    score = playerScores[i];
                    isNewHigh |= theGame.HighScores.CheckAndUpdateSkillShotBonusHighScore(
                        score,
                        theGame.Players.GetPlayerNameForIndex(i),
                        Level,
                        GetCurrentDifficultyString());
                }
            }

            if (isNewHigh)
            {
                theGame.HighScores.SaveSkillShotBonusHighScores(theGame.SaveDevice);
            }
        }

        /// <summary>
        /// An index of -1 awards the score to every in-use player who is not dead. A specific index
        /// is credited only if that player is in use and alive, and otherwise the points are
        /// dropped. Each credited player also gets the points in Stats.IncLevelScores.
        /// </summary>
        public void AddScore(int score, int playerIndex)
        {
            if (playerIndex == -1)
            {
                for (int i = 0; i < GameConstants.MaxPlayers; i++)
                {
                    if (theGame.Players.IsPlayerInUse(i)
                        && !theGame.Players.IsPlayerDead(i))
                    {
                        _AddScore(score, i);

                        // also to the level score for the player for the first 4
                        theGame.Stats.IncLevelScores(i, score);
                    }
                }

                return;
            }

            // else
            if (theGame.Players.IsPlayerInUse(playerIndex)
                        && !theGame.Players.IsPlayerDead(playerIndex))
            {
                _AddScore(score, playerIndex);

                theGame.Stats.IncLevelScores(playerIndex, score);
            }

        }

        /// <summary>
        /// Adds the points first, so both the extra-life tally and the high-score check see the new
        /// total. The high-score table checked is the one for the current game type. The message is
        /// shown at most once until Reset.
        /// </summary>
        private void _AddScore(int score, int playerIndex)
        {
            playerScores[playerIndex] += score;
            AddIncLifeTally(score, playerIndex);

            // tell player if the score is higher than the current high score
            switch (CurrentGameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    if (!playerInformedOfHighscore[playerIndex]
                        && theGame.HighScores.IsNewMainHighScore(
                            playerScores[playerIndex],
                            theGame.Players.GetPlayerNameForIndex(playerIndex),
                            Level,
                            GetCurrentDifficultyString()))
                    {
                        theGame.GameLevelManager.FloatingScores.AddNewHighScoreMessage(playerIndex);
                        playerInformedOfHighscore[playerIndex] = true;
                    }
                    break;
                // Label order in a C# switch does not matter; any game type other than the three
                // listed gets no high-score check.
                default:
                    break;
                case GameplayStateManager.EnumGameType.Blaster:
                    if (!playerInformedOfHighscore[playerIndex]
                        && theGame.HighScores.IsNewBlasterBonusHighScore(
                            playerScores[playerIndex],
                            theGame.Players.GetPlayerNameForIndex(playerIndex),
                            Level,
                            GetCurrentDifficultyString()))
                    {
                        theGame.GameLevelManager.FloatingScores.AddNewHighScoreMessage(playerIndex);
                        playerInformedOfHighscore[playerIndex] = true;
                    }
                    break;
                case GameplayStateManager.EnumGameType.SkillShot:
                    if (!playerInformedOfHighscore[playerIndex]
                        && theGame.HighScores.IsNewSkillShotBonusHighScore(
                            playerScores[playerIndex],
                            theGame.Players.GetPlayerNameForIndex(playerIndex),
                            Level,
                            GetCurrentDifficultyString()))
                    {
                        theGame.GameLevelManager.FloatingScores.AddNewHighScoreMessage(playerIndex);
                        playerInformedOfHighscore[playerIndex] = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Awards at most one life per call. Example, Normal: a tally of 95000 plus 10000 gives
        /// 105000, one life is awarded and 5000 carries over. A single 250000 award leaves 150000,
        /// which earns the next life on a later call.
        /// </summary>
        private void AddIncLifeTally(int score, int playerIndex)
        {
            incLifeTally[playerIndex] += score;
            if (incLifeTally[playerIndex] >= IncLifeScore)
            {
                incLifeTally[playerIndex] -= IncLifeScore;
                IncPlayerLives(playerIndex);
            }
        }

        /// <summary>
        /// Goes through the level manager's PlayerLives rather than numLivesRemaining, and shows a
        /// message such as "P1 XTRA LIFE!" for index 0.
        /// </summary>
        private void IncPlayerLives(int playerIndex)
        {
            theGame.GameLevelManager.PlayerLives.IncLives(playerIndex);
            theGame.GameLevelManager.PopOutAlien.Start("P" + (playerIndex + 1).ToString() + " XTRA LIFE!", false);
            theGame.SoundManager.PlayExtraLifeSound();
        }

        /// <summary>
        /// An index of -1 yields 0, matching the other per-player accessors.
        /// </summary>
        public int GetScore(int playerIndex)
        {
            if (playerIndex == -1)
            {
                return 0;
            }

            return playerScores[playerIndex];
        }

        #endregion

        #region Game Data Methods

        /// <summary>
        /// Reads and writes theGame.Options directly, so a change mid-level alters every
        /// difficulty-scaled getter from its next call.
        /// </summary>
        public EnumDifficulty CurrentDifficulty
        {
            get
            {
                return theGame.Options.Difficulty;
            }
            set
            {
                theGame.Options.Difficulty = value;
            }
        }

        /// <summary>
        /// This text is passed with every high-score check and update.
        /// </summary>
        public string GetCurrentDifficultyString()
        {
            return GetDifficultyString(theGame.Options.Difficulty);
        }

        /// <summary>
        /// Any difficulty outside the three listed reports as NORMAL.
        /// </summary>
        public string GetDifficultyString(EnumDifficulty difficulty)
        {
            switch (difficulty)
            {
                default:
                case EnumDifficulty.Normal:
                    return "NORMAL";
                case EnumDifficulty.Easy:
                    return "EASY PEASY";
                case EnumDifficulty.Hard:
                    return "ROCK HARD";
            }
        }

        /// <summary>
        /// Setting this does not touch nextLevelType; use the SetGameType* methods to keep the two
        /// in step.
        /// </summary>
        public EnumGameType CurrentGameType
        {
            get
            {
                return theGame.Options.GameType;
            }

            set
            {
                theGame.Options.GameType = value;
            }
        }

        /// <summary>
        /// Any unlisted value shows as "???".
        /// </summary>
        public string GetCurrentGameTypeString()
        {
            switch (theGame.Options.GameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    return "NORMAL";
                case GameplayStateManager.EnumGameType.Blaster:
                    return "BLASTER";
                case GameplayStateManager.EnumGameType.SkillShot:
                    return "SKILL-SHOT";
                default:
                    return "???";
            }
        }

        /// <summary>
        /// Normal play pairs with normal levels.
        /// </summary>
        public void SetGameTypeNormal()
        {
            theGame.Options.GameType = GameplayStateManager.EnumGameType.Normal;
            nextLevelType = EnumLevelType.LevelNormal;
        }

        /// <summary>
        /// SkillShot pairs with the bonus-invader level type.
        /// </summary>
        public void SetGameTypeSkillShot()
        {
            theGame.Options.GameType = GameplayStateManager.EnumGameType.SkillShot;
            nextLevelType = EnumLevelType.LevelBonusInvaders;
        }

        /// <summary>
        /// Blaster pairs with the UFO bonus level type.
        /// </summary>
        public void SetGameTypeBlaster()
        {
            theGame.Options.GameType = GameplayStateManager.EnumGameType.Blaster;
            nextLevelType = EnumLevelType.LevelBonusUFO;
        }
        
        /// <summary>
        /// This and the two flags below pass straight through to theGame.Options.
        /// </summary>
        public bool IsMusicOn
        {
            get 
            {
                return theGame.Options.IsMusicOn;
            }
            set
            {
                theGame.Options.IsMusicOn = value;
            }
        }

        public bool IsSoundFxOn
        {
            get
            {
                return theGame.Options.IsSoundFxOn;
            }
            set
            {
                theGame.Options.IsSoundFxOn = value;
            }
        }

        public bool IsShowAlien
        {
            get
            {
                return theGame.Options.IsShowAlien;
            }
            set
            {
                theGame.Options.IsShowAlien = value;
            }
        }


        /// <summary>
        /// Plain field access. It affects GetInvadersSpeed, GetPlasmaBallSpeed and the player
        /// bullet and move getters.
        /// </summary>
        public EnumLevelType CurrentLevelType
        {
            get
            {
                return currentLevelType;
            }
            set
            {
                currentLevelType = value;
            }
        }

        public EnumLevelType NextLevelType
        {
            get { return nextLevelType; }
            set { nextLevelType = value; }
        }

        /// <summary>
        /// Only reports Level + 1; IncLevel is what advances the level.
        /// </summary>
        public int NextLevel
        {
            get
            {
                return Level + 1;
            }
        }

        /// <summary>
        /// Raw, unbounded level. Tuning getters use ConstrainedLevel instead.
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        /// <summary>
        /// Maps the real level onto 1..10 for the tuning tables. Example: 10 gives 10 and 23 gives
        /// 3. Past level 10, Normal and Hard raise a floor by stage. For Normal at level 23, 3
        /// becomes 4; for Hard, anything below 6 becomes 6. Easy only wraps.
        /// </summary>
        public int ConstrainedLevel
        {
            get
            {
                // Any multiple of 10, including 0, comes out as 10; for example, 20 gives 10 and 0
                // gives 10.
                int cLevel = level % levelModulus;
                cLevel = cLevel == 0 ? levelModulus : cLevel;

                // Levels 1 to 10 are never floored, so level 10 itself stays 10 on every
                // difficulty.
                if (level > levelModulus)
                {
                    switch (CurrentDifficulty)
                    {
                        case GameplayStateManager.EnumDifficulty.Easy:
                        default:
                            break;
                        case GameplayStateManager.EnumDifficulty.Normal:
                            // Thresholds are tested highest first, and each break leaves the
                            // switch, so only the tightest floor applies. Normal floors are 4 for
                            // levels 11 to 30, then 6, 7, 8 and 9 above 30, 50, 70 and 90.
                            // Example: level 41 wraps to 1 and is raised to 6.
                            if (level > 90)
                            {
                                cLevel = cLevel < 9 ? 9 : cLevel;
                                break; // exit here at least level 9
                            }
                            if (level > 70)
                            {
                                cLevel = cLevel < 8 ? 8 : cLevel;
                                break; // exit here at least level 8
                            }
                            if (level > 50)
                            {
                                cLevel = cLevel < 7 ? 7 : cLevel;
                                break; // exit here at least level 7
                            }
                            if (level > 30)
                            {
                                cLevel = cLevel < 6 ? 6 : cLevel;
                                break; // exit here at least level 6
                            }

                            // Covers Normal levels 11 to 30.
                            cLevel = cLevel < 4 ? 4 : cLevel;
                            break;
                        // Hard floors run 6, 7, 8, 9 and 10 over the same bands. Above level 90
                        // every Hard level plays as 10; for example, 95 wraps to 5 and is raised
                        // to 10.
                        case GameplayStateManager.EnumDifficulty.Hard:
                            if (level > 90)
                            {
                                cLevel = cLevel < 10 ? 10 : cLevel;
                                break; // exit here at least level 10
                            }
                            if (level > 70)
                            {
                                cLevel = cLevel < 9 ? 9 : cLevel;
                                break; // exit here at least level 9
                            }
                            if (level > 50)
                            {
                                cLevel = cLevel < 8 ? 8 : cLevel;
                                break; // exit here at least level 8
                            }
                            if (level > 30)
                            {
                                cLevel = cLevel < 7 ? 7 : cLevel;
                                break; // exit here at least level 7
                            }

                            cLevel = cLevel < 6 ? 6 : cLevel;
                            break;
                    }
                }

                return cLevel;
            }
        }

        /// <summary>
        /// Does not touch level type, lives or score; callers handle those.
        /// </summary>
        public void IncLevel()
        {
            level++;
        }

        /// <summary>
        /// In trial mode it returns the fixed pattern 7 and leaves the shuffled position alone.
        /// Otherwise it walks the shuffled array and wraps to the start. After a wrap the same
        /// order repeats until GenerateRandomBonusInvaderPatterns shuffles again.
        /// </summary>
        public static int GetAndIncInvaderBonusLevelPattern()
        {
            int pattern = 0;

            // show trial mode circles for trial mode player.
            if (Guide.IsTrialMode)
            {
                return 7;
            }

            // else regular game
            if (currentInvaderPatternIndex >= arrRandomBonusInvaderPatterns.Length)
            {
                currentInvaderPatternIndex = 0;
            }

            pattern = arrRandomBonusInvaderPatterns[currentInvaderPatternIndex];
            currentInvaderPatternIndex++;

            return pattern;
        }

        /// <summary>
        /// Fills the array with 0..n-1, shuffles it and resets the read position. Example with 4
        /// patterns: [0,1,2,3] could become [2,0,3,1].
        /// </summary>
        public static void GenerateRandomBonusInvaderPatterns()
        {
            currentInvaderPatternIndex = 0;
            for (int i = 0; i < GameConstants.NumBonusInvaderPatterns; i++)
            {
                arrRandomBonusInvaderPatterns[i] = i;
            }

            KnuthShuffle(ref arrRandomBonusInvaderPatterns);
        }

        /// <summary>
        /// Fisher–Yates shuffle. k is drawn from 0..n-1 before n is decremented, so each step swaps
        /// the last unshuffled slot with any slot up to and including itself. That gives every
        /// order an equal chance, as far as Random allows. Arrays of length 0 or 1 are left
        /// unchanged.
        /// </summary>
        private static void KnuthShuffle(ref int[] elements)
        {
            int n = elements.Length;
            while (n > 1)
            {
                int k = rnd.Next(n); // 0 <= k < n.
                n--;
                int temp = elements[n];
                elements[n] = elements[k];
                elements[k] = temp;
            }
        }

        #endregion

        #region Difficulty, Levels Data Methods


        /// <summary>
        /// Checks run in priority order: AlienSlowdown returns 100, then Rewind returns 1, then
        /// AlienSprint returns 1. These returns skip the table and the difficulty scaling.
        /// PowerupManager may be null, in which case only the table applies.
        /// </summary>
        public int GetInvadersAnimateSpeed(int numInvaders)
        {
            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.AlienSlowdown)
            {
                return invadersSlowAnimSpeed;
            }

            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.Rewind)
            {
                return invadersRewindAnimSpeed;
            }

            // if we are in alien sprint, speed animation up
            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerdownType == PowerUpDownManager.PowerdownTypes.AlienSprint)
            {
                return invadersSprintAnimSpeed;
            }

            // Table by invader count: 32 for 50 or more, falling by 2 per band of 5 down to 16 at
            // 10 to 14, then 8 for 5 to 9. Exactly one invader gives 4, while 2 to 4 or none give
            // 1.
            int speed = 0;
            if (numInvaders >= 50)
            {
                speed = invadersAnimInitSpeed;
            }
            else if (numInvaders >= 45)
            {
                speed = 30;
            }
            else if (numInvaders >= 40)
            {
                speed = 28;
            }
            else if (numInvaders >= 35)
            {
                speed = 26;
            }
            else if (numInvaders >= 30)
            {
                speed = 24;
            }
            else if (numInvaders >= 25)
            {
                speed = 22;
            }
            else if (numInvaders >= 20)
            {
                speed = 20;
            }
            else if (numInvaders >= 15)
            {
                speed = 18;
            }
            else if (numInvaders >= 10)
            {
                speed = 16;
            }
            else if (numInvaders >= 5)
            {
                speed = 8;
            }
            else if (numInvaders == 1)
            {
                speed = 4;
            }
            else
            {
                speed = 1;
            }

            // Easy doubles the value. Hard divides by 1.25 and truncates: 32 becomes 25, 4 becomes
            // 3 and 1 becomes 0.
            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    speed *= 2;
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    speed = (int)(speed / 1.25f);
                    break;
            }

            return speed;
        }

        /// <summary>
        /// AlienSlowdown and Rewind return fixed speeds first, ignoring level, sprint and
        /// difficulty. Otherwise the base comes from the table, then the level term is added, the
        /// bonus cap applied, sprint doubling applied and difficulty scaling applied, in that
        /// order.
        /// </summary>
        public float GetInvadersSpeed(int numInvaders)
        {
            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.AlienSlowdown)
            {
                return invadersSlowSpeed;
            }

            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.Rewind)
            {
                return invadersRewindSpeed;
            }

            // else regular invader move speed
            float speed = 0.0f;
            // 60 at 50 or more invaders, rising by 5 per band of 5 to 100 at 10 to 14, then 110 at
            // 5 to 9. A single invader gets 400, while 2 to 4 or none get 250.
            if (numInvaders >= 50)
            {
                speed = invadersInitSpeed;
            }
            else if (numInvaders >= 45)
            {
                speed = 65.0f;
            }
            else if (numInvaders >= 40)
            {
                speed = 70.0f;
            }
            else if (numInvaders >= 35)
            {
                speed = 75.0f;
            }
            else if (numInvaders >= 30)
            {
                speed = 80.0f;
            }
            else if (numInvaders >= 25)
            {
                speed = 85.0f;
            }
            else if (numInvaders >= 20)
            {
                speed = 90.0f;
            }
            else if (numInvaders >= 15)
            {
                speed = 95.0f;
            }
            else if (numInvaders >= 10)
            {
                speed = 100.0f;
            }
            else if (numInvaders >= 5)
            {
                speed = 110.0f;
            }
            else if (numInvaders == 1)
            {
                speed = 400.0f;
            }
            else
            {
                speed = 250.0f;
            }

            // Example: 30 invaders at constrained level 3 gives 80 + 15.3 = 95.3.
            speed += (ConstrainedLevel * invadersSpeedModifier);

            // On bonus-invader levels the speed is capped at 75 while more than 4 invaders remain.
            // Example: 95.3 becomes 75. The cap comes before sprint and difficulty, so Hard still
            // gives 93.75.
            if (currentLevelType == EnumLevelType.LevelBonusInvaders
                && numInvaders > 4)
            {
                speed = Math.Min(speed, 75.0f);
            }

            // if we are in alien sprint, speed up x 2
            if (theGame.GameLevelManager.PowerupManager != null
                && theGame.GameLevelManager.PowerupManager.CurrentPowerdownType == PowerUpDownManager.PowerdownTypes.AlienSprint)
            {
                speed *= 2.0f;
            }

            // Easy divides by 1.25 and Hard multiplies by 1.25. Example: 95.3 on Hard gives
            // 119.125.
            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    speed /= 1.25f;
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    speed *= 1.25f;
                    break;
            }

            return speed;
        }

        /// <summary>
        /// 1.0 at levels 1 and 2, falling to 0.5 at levels 8 to 10. ConstrainedLevel stays in 1..10
        /// for non-negative levels, so the 4.0 start value is only a fallback. There is no
        /// difficulty scaling.
        /// </summary>
        public float GetDiveBomberWaitTime()
        {
            float wait = 4.0f;
            switch (ConstrainedLevel)
            {
                case 1:
                    wait = 1.0f;
                    break;
                case 2:
                    wait = 1.0f;
                    break;
                case 3:
                    wait = 0.8f;
                    break;
                case 4:
                    wait = 0.8f;
                    break;
                case 5:
                    wait = 0.7f;
                    break;
                case 6:
                    wait = 0.7f;
                    break;
                case 7:
                    wait = 0.6f;
                    break;
                case 8:
                    wait = 0.5f;
                    break;
                case 9:
                    wait = 0.5f;
                    break;
                case 10:
                    wait = 0.5f;
                    break;
            }
            return wait;
        }

        /// <summary>
        /// Steps of 3.2, 4.2 and 5.2 by level band, with no difficulty scaling. The 4.0 start value
        /// is a fallback outside 1..10.
        /// </summary>
        public float GetDiveBomberRotationInc()
        {
            float rotation = 4.0f;
            switch (ConstrainedLevel)
            {
                case 1:
                    rotation = 3.2f;
                    break;
                case 2:
                    rotation = 3.2f;
                    break;
                case 3:
                    rotation = 4.2f;
                    break;
                case 4:
                    rotation = 4.2f;
                    break;
                case 5:
                    rotation = 4.2f;
                    break;
                case 6:
                    rotation = 5.2f;
                    break;
                case 7:
                    rotation = 5.2f;
                    break;
                case 8:
                    rotation = 5.2f;
                    break;
                case 9:
                    rotation = 5.2f;
                    break;
                case 10:
                    rotation = 5.2f;
                    break;
            }
            return rotation;
        }

        /// <summary>
        /// Vertical-only speed, from 280 at level 1 to 400 at level 10. A level outside 1..10 gives
        /// Vector2.Zero.
        /// </summary>
        public Vector2 GetDiveBomberSpeed()
        {
            Vector2 speed = Vector2.Zero;
            switch (ConstrainedLevel)
            {
                case 1:
                    speed = new Vector2(0.0f, 280.0f);
                    break;
                case 2:
                    speed = new Vector2(0.0f, 280.0f);
                    break;
                case 3:
                    speed = new Vector2(0.0f, 300.0f);
                    break;
                case 4:
                    speed = new Vector2(0.0f, 320.0f);
                    break;
                case 5:
                    speed = new Vector2(0.0f, 340.0f);
                    break;
                case 6:
                    speed = new Vector2(0.0f, 360.0f);
                    break;
                case 7:
                    speed = new Vector2(0.0f, 370.0f);
                    break;
                case 8:
                    speed = new Vector2(0.0f, 380.0f);
                    break;
                case 9:
                    speed = new Vector2(0.0f, 390.0f);
                    break;
                case 10:
                    speed = new Vector2(0.0f, 400.0f);
                    break;
            }
            return speed;
        }

        /// <summary>
        /// Falls from 0.8 at level 1 to 0.3 at level 10. Unlike the invader speed getters, this
        /// reads PowerupManager without a null check, so it must only be called while one exists.
        /// </summary>
        public float GetInvaderFireRate()
        {
            float rate = 0.1f;
            switch (ConstrainedLevel)
            {
                case 1:
                    rate = 0.8f;
                    break;
                case 2:
                    rate = 0.7f;
                    break;
                case 3:
                    rate = 0.6f;
                    break;
                case 4:
                    rate = 0.5f;
                    break;
                case 5:
                    rate = 0.55f;
                    break;
                case 6:
                    rate = 0.45f;
                    break;
                case 7:
                    rate = 0.4f;
                    break;
                case 8:
                    rate = 0.35f;
                    break;
                case 9:
                    rate = 0.35f;
                    break;
                case 10:
                    rate = 0.3f;
                    break;
            }
            // ReignOfFire replaces the level value before difficulty scaling, so Easy gives 0.3125
            // and Hard gives 0.2.
            if (theGame.GameLevelManager.PowerupManager.CurrentPowerdownType
                == PowerUpDownManager.PowerdownTypes.ReignOfFire)
            {
                rate = 0.25f;
            }

            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    rate *= 1.25f;
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    rate /= 1.25f;
                    break;
            }
            return rate;
        }

        /// <summary>
        /// Rises from 2 at level 1 to 7 at level 10, or 20 under ReignOfFire. It reads
        /// PowerupManager without a null check.
        /// </summary>
        public int GetMaxBullets()
        {
            int maxBullets = 2;
            switch (ConstrainedLevel)
            {
                case 1:
                    maxBullets = 2;
                    break;
                case 2:
                    maxBullets = 3;
                    break;
                case 3:
                    maxBullets = 3;
                    break;
                case 4:
                    maxBullets = 4;
                    break;
                case 5:
                    maxBullets = 4;
                    break;
                case 6:
                    maxBullets = 5;
                    break;
                case 7:
                    maxBullets = 5;
                    break;
                case 8:
                    maxBullets = 6;
                    break;
                case 9:
                    maxBullets = 6;
                    break;
                case 10:
                    maxBullets = 7;
                    break;
            }
            if (theGame.GameLevelManager.PowerupManager.CurrentPowerdownType
                == PowerUpDownManager.PowerdownTypes.ReignOfFire)
            {
                maxBullets = 20;
            }

            // Easy divides by 1.25 and truncates, with a floor of 2: 7 becomes 5, 3 becomes 2, 20
            // becomes 16. Hard applies a floor of 4 first, then multiplies by 1.25 and truncates:
            // 2 becomes 5, 7 becomes 8, 20 becomes 25.
            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    maxBullets = (int)(maxBullets / 1.25f);
                    maxBullets = Math.Max(maxBullets, 2);
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    maxBullets = Math.Max(maxBullets, 4);
                    maxBullets = (int)(maxBullets * 1.25f);
                    break;
            }

            return maxBullets;
        }

        /// <summary>
        /// AlienSlowdown returns 20 before the level table or difficulty apply. It reads
        /// PowerupManager without a null check.
        /// </summary>
        public int GetBulletSpeed()
        {
            if (theGame.GameLevelManager.PowerupManager.CurrentPowerupType
                == PowerUpDownManager.PowerupTypes.AlienSlowdown)
            {
                return invadersSlowBulletSpeed;
            }

            int speed = 120;
            // Level 1 ends at 200 because the second assignment wins. Values rise to 260 at level
            // 10.
            switch (ConstrainedLevel)
            {
                case 1:
                    speed = 130;
                    speed = 200;
                    break;
                case 2:
                    speed = 210;
                    break;
                case 3:
                    speed = 220;
                    break;
                case 4:
                    speed = 220;
                    break;
                case 5:
                    speed = 220;
                    break;
                case 6:
                    speed = 230;
                    break;
                case 7:
                    speed = 240;
                    break;
                case 8:
                    speed = 240;
                    break;
                case 9:
                    speed = 240;
                    break;
                case 10:
                    speed = 260;
                    break;
            }

            // Truncated scaling: Easy turns 200 into 160, and Hard turns 260 into 325.
            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    speed = (int)(speed / 1.25f);
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    speed = (int)(speed * 1.25f);
                    break;
            }

            return speed;
        }

        /// <summary>
        /// Depends only on how many invaders remain, not on level or difficulty. The value grows as
        /// invaders fall: 2 at 50 or more, up to 120 at 5 to 9, and 240 for a single invader. Two
        /// to four invaders, or none, give 140.
        /// </summary>
        public int GetInvaderFireProbability(int numInvaders)
        {
            int probability = 2;
            if (numInvaders >= 50)
            {
                probability = 2;
            }
            else if (numInvaders >= 45)
            {
                probability = 4;
            }
            else if (numInvaders >= 40)
            {
                probability = 8;
            }
            else if (numInvaders >= 35)
            {
                probability = 16;
            }
            else if (numInvaders >= 30)
            {
                probability = 32;
            }
            else if (numInvaders >= 25)
            {
                probability = 40;
            }
            else if (numInvaders >= 20)
            {
                probability = 64;
            }
            else if (numInvaders >= 15)
            {
                probability = 80;
            }
            else if (numInvaders >= 10)
            {
                probability = 100;
            }
            else if (numInvaders >= 5)
            {
                probability = 120;
            }
            else if (numInvaders == 1)
            {
                probability = 240;
            }
            else
            {
                probability = 140;
            }

            return probability;
        }

        /// <summary>
        /// Ignores its argument and returns 1000 every time.
        /// </summary>
        public int GetInvaderFireChance(int numInvaders)
        {
            return 1000;
        }

        /// <summary>
        /// The UFO bonus check comes before the null check, so bonus levels get -1400 even without
        /// a PowerupManager. Multi-bullets gives the same value; every other case gives -1200.
        /// </summary>
        public float GetPlayerBulletSpeed(int playerIndex)
        {
            if (CurrentLevelType == EnumLevelType.LevelBonusUFO)
            {
                return -1400.0f;
            }

            if (theGame.GameLevelManager.PowerupManager == null)
            {
                return playerBulletSpeed;
            }

            if (theGame.GameLevelManager.PowerupManager.IsMultiBulletsPowerup(playerIndex))
            {
                return -1400.0f;
            }

            return playerBulletSpeed;
        }

        /// <summary>
        /// Returns 0 on UFO bonus levels and under multi-bullets, and 0.1 otherwise, including when
        /// no PowerupManager exists.
        /// </summary>
        public float GetPlayerBulletFireRate(int playerIndex)
        {
            if (CurrentLevelType == EnumLevelType.LevelBonusUFO)
            {
                return 0.0f;
            }

            if (theGame.GameLevelManager.PowerupManager == null)
            {
                return 0.1f;
            }

            if (theGame.GameLevelManager.PowerupManager.IsMultiBulletsPowerup(playerIndex))
            {
                return 0.0f;
            }

            return 0.1f;
        }

        /// <summary>
        /// Normally one player bullet on screen at a time. UFO bonus and multi-bullets allow 10.
        /// </summary>
        public int GetPlayerMaxNumBullets(int playerIndex)
        {
            // Checked before PowerupManager, so the UFO bonus allowance holds even when no manager
            // exists.
            if (CurrentLevelType == EnumLevelType.LevelBonusUFO)
            {
                return 10;
            }

            if (theGame.GameLevelManager.PowerupManager == null)
            {
                return 1;
            }

            if (theGame.GameLevelManager.PowerupManager.IsMultiBulletsPowerup(playerIndex))
            {
                return 10;
            }

            return 1;
        }

        /// <summary>
        /// Both bonus level types return 500 before powerups are checked, so GreasedLightning has
        /// no effect there. Vector2 is a struct, so callers get a copy and cannot change
        /// playerSpeed through the returned value.
        /// </summary>
        public Vector2 GetPlayerMoveSpeed(int playerIndex)
        {
            if (CurrentLevelType == EnumLevelType.LevelBonusInvaders
                || CurrentLevelType == EnumLevelType.LevelBonusUFO)
            {
                return new Vector2(500.0f, 0.0f);
            }

            if (theGame.GameLevelManager.PowerupManager == null)
            {
                return playerSpeed;
            }

            if (theGame.GameLevelManager.PowerupManager.IsGreasedLightningPowerup(playerIndex))
            {
                return new Vector2(440.0f, 0.0f);
            }

            return playerSpeed;
        }
        
        /// <summary>
        /// Blaster bonus duration in seconds: 15 * constrained level + 15. Example: level 3 gives
        /// 60. The fallback is also 60.
        /// </summary>
        public float GetBlasterBonusTimeToLast()
        {
            // Not scaled by difficulty, unlike the UFO speed getters.
            float timeToLast = 60.0f;
            switch (ConstrainedLevel)
            {
                case 1:
                    timeToLast = 30.0f;
                    break;
                case 2:
                    timeToLast = 45.0f;
                    break;
                case 3:
                    timeToLast = 60.0f;
                    break;
                case 4:
                    timeToLast = 75.0f;
                    break;
                case 5:
                    timeToLast = 90.0f;
                    break;
                case 6:
                    timeToLast = 105.0f;
                    break;
                case 7:
                    timeToLast = 120.0f;
                    break;
                case 8:
                    timeToLast = 135.0f;
                    break;
                case 9:
                    timeToLast = 150.0f;
                    break;
                case 10:
                    timeToLast = 165.0f;
                    break;
            }

            return timeToLast;
        }

        /// <summary>
        /// Rises by 20 per level, from 300 at level 1 to 480 at level 10, with no difficulty
        /// scaling.
        /// </summary>
        public int GetPlasmaBallSpeed()
        {
            int speed = 300;
            switch (ConstrainedLevel)
            {
                case 1:
                    speed = 300;
                    break;
                case 2:
                    speed = 320;
                    break;
                case 3:
                    speed = 340;
                    break;
                case 4:
                    speed = 360;
                    break;
                case 5:
                    speed = 380;
                    break;
                case 6:
                    speed = 400;
                    break;
                case 7:
                    speed = 420;
                    break;
                case 8:
                    speed = 440;
                    break;
                case 9:
                    speed = 460;
                    break;
                case 10:
                    speed = 480;
                    break;
            }

            // if instabonus level
            if (currentLevelType == EnumLevelType.LevelBonusUFO)
            {
                // The upper bound of Random.Next is exclusive, so the change is -100 to 99. At
                // level 1 this gives 200 to 399.
                int rndSpeedAdjustment = rnd.Next(-100, 100);
                speed += rndSpeedAdjustment;
            }

            return speed;
        }

        /// <summary>
        /// 250 at level 1 to 640 at level 10. For every level it stays below GetMaxUfoSpeed, and
        /// both apply the same scaling, which keeps that order. Example: level 10 on Easy gives
        /// 512, on Hard 800.
        /// </summary>
        public int GetMinUfoSpeed()
        {
            int speed = 250;
            switch (ConstrainedLevel)
            {
                case 1:
                    speed = 250;
                    break;
                case 2:
                    speed = 280;
                    break;
                case 3:
                    speed = 320;
                    break;
                case 4:
                    speed = 380;
                    break;
                case 5:
                    speed = 420;
                    break;
                case 6:
                    speed = 480;
                    break;
                case 7:
                    speed = 540;
                    break;
                case 8:
                    speed = 580;
                    break;
                case 9:
                    speed = 620;
                    break;
                case 10:
                    speed = 640;
                    break;
            }

            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    speed = (int)(speed / 1.25f);
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    speed = (int)(speed * 1.25f);
                    break;
            }

            return speed;
        }

        /// <summary>
        /// 440 at level 1 to 820 at level 10. Hard at level 10 gives 1025, Easy gives 656.
        /// </summary>
        public int GetMaxUfoSpeed()
        {
            int speed = 440;
            switch (ConstrainedLevel)
            {
                case 1:
                    speed = 440;
                    break;
                case 2:
                    speed = 480;
                    break;
                case 3:
                    speed = 540;
                    break;
                case 4:
                    speed = 600;
                    break;
                case 5:
                    speed = 660;
                    break;
                case 6:
                    speed = 700;
                    break;
                case 7:
                    speed = 740;
                    break;
                case 8:
                    speed = 780;
                    break;
                case 9:
                    speed = 800;
                    break;
                case 10:
                    speed = 820;
                    break;
            }

            switch (CurrentDifficulty)
            {
                case EnumDifficulty.Easy:
                    speed = (int)(speed / 1.25f);
                    break;
                case EnumDifficulty.Normal:
                default:
                    break;
                case EnumDifficulty.Hard:
                    speed = (int)(speed * 1.25f);
                    break;
            }

            return speed;
        }

        /// <summary>
        /// 2 for levels 1 to 6, 1 for levels 7 to 10; it never exceeds GetMaxUfoPowerupDelay at the
        /// same level.
        /// </summary>
        public int GetMinUfoPowerupDelay()
        {
            int delay = 2;
            switch (ConstrainedLevel)
            {
                case 1:
                    delay = 2;
                    break;
                case 2:
                    delay = 2;
                    break;
                case 3:
                    delay = 2;
                    break;
                case 4:
                    delay = 2;
                    break;
                case 5:
                    delay = 2;
                    break;
                case 6:
                    delay = 2;
                    break;
                case 7:
                    delay = 1;
                    break;
                case 8:
                    delay = 1;
                    break;
                case 9:
                    delay = 1;
                    break;
                case 10:
                    delay = 1;
                    break;
            }

            return delay;
        }

        /// <summary>
        /// Falls from 5 to 1 across the levels. At level 10 the minimum and maximum are both 1, so
        /// the delay has no spread there.
        /// </summary>
        public int GetMaxUfoPowerupDelay()
        {
            int delay = 5;
            switch (ConstrainedLevel)
            {
                case 1:
                    delay = 5;
                    break;
                case 2:
                    delay = 5;
                    break;
                case 3:
                    delay = 5;
                    break;
                case 4:
                    delay = 4;
                    break;
                case 5:
                    delay = 4;
                    break;
                case 6:
                    delay = 3;
                    break;
                case 7:
                    delay = 3;
                    break;
                case 8:
                    delay = 2;
                    break;
                case 9:
                    delay = 2;
                    break;
                case 10:
                    delay = 1;
                    break;
            }

            return delay;
        }

        public Color CurrentNebulaColour
        {
            get
            {
                return currentNebulaColour;
            }
        }

        /// <summary>
        /// Any of the 14 entries may be chosen, including White, and the same colour may repeat.
        /// </summary>
        public void ChooseRandomNebulaColour()
        {
            currentNebulaColour = nebulaColours[rnd.Next(nebulaColours.Length)];
        }

        public Color CurrentBackgroundColour
        {
            get
            {
                return currentBackgroundColour;
            }
        }

        /// <summary>
        /// Any of the 11 entries may be chosen, including White.
        /// </summary>
        public void ChooseRandomBackgroundColour()
        {
            currentBackgroundColour = backgroundColours[rnd.Next(backgroundColours.Length)];
        }

        public string CurrentNebulaImage
        {
            get
            {
                return currentNebulaImage;
            }
        }

        public void ChooseRandomNebulaImage()
        {
            // Next(4) returns 0..3, so the suffix is 1..4.
            int index = rnd.Next(numNebulaImages) + 1;
            currentNebulaImage = "images\\nebula_white_" + index;
        }

        #endregion


        #region Init and Reset Methods

        /// <summary>
        /// Normal and Blaster give 5 lives on Easy and 3 otherwise. SkillShot gives 12, 10 or 5 for
        /// Easy, Normal or Hard. An unlisted difficulty under SkillShot keeps initNumLives, 3, as
        /// does an unlisted game type.
        /// </summary>
        public int GetNumberOfInitLives()
        {
            int initLives = initNumLives;
            switch (CurrentGameType)
            {
                case EnumGameType.Normal:
                    switch (CurrentDifficulty)
                    {
                        case EnumDifficulty.Easy:
                            initLives = 5;
                            break;
                        default:
                        case EnumDifficulty.Normal:
                            initLives = 3;
                            break;
                        case EnumDifficulty.Hard:
                            initLives = 3;
                            break;
                    }
                    break;
                case EnumGameType.Blaster:
                    switch (CurrentDifficulty)
                    {
                        case EnumDifficulty.Easy:
                            initLives = 5;
                            break;
                        default:
                        case EnumDifficulty.Normal:
                            initLives = 3;
                            break;
                        case EnumDifficulty.Hard:
                            initLives = 3;
                            break;
                    }
                    break;
                case EnumGameType.SkillShot:
                    switch (CurrentDifficulty)
                    {
                        case EnumDifficulty.Easy:
                            initLives = 12;
                            break;
                        default:
                            break;
                        case EnumDifficulty.Normal:
                            initLives = 10;
                            break;
                        case EnumDifficulty.Hard:
                            initLives = 5;
                            break;
                    }
                    break;
            }

            return initLives;
        }

        /// <summary>
        /// Gives the player starting lives and passes the count to PlayerLives. Score, extra-life
        /// tally and the high-score flag are left as they were.
        /// </summary>
        public void AddPlayer(int playerIndex)
        {
            numLivesRemaining[playerIndex] = GetNumberOfInitLives();
            theGame.GameLevelManager.PlayerLives.SetNumLives(numLivesRemaining[playerIndex], playerIndex);
        }

        /// <summary>
        /// Reads game type and difficulty first, so those options must be set before calling. Every
        /// slot, used or not, gets the starting lives, and scores, tallies and high-score flags are
        /// cleared. Level types, colours and pattern order are left as they were, and unlike
        /// AddPlayer nothing is passed to PlayerLives.
        /// </summary>
        public void Reset()
        {
            int initLives = GetNumberOfInitLives();
            level = initLevel;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                numLivesRemaining[i] = initLives;
                incLifeTally[i] = 0;
                playerScores[i] = initScore;
                playerInformedOfHighscore[i] = false;
            }
        }

        #endregion


    }
}
