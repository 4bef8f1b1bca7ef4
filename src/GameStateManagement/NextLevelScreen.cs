/*
 * Runs the between-levels screen. It loads fonts, a scrolling star background and player sprites,
 * then either queues animated bonus-level instructions or builds level and overall stats tables
 * with a winner line and an A-button prompt. LoadContent ranks players by score and caches every
 * column, heading and message position, so Draw only reads fields. Update advances effects and
 * backgrounds; on the stats path it waits for HandleInput to set startNextLevel, otherwise it
 * counts frames down to loading the gameplay screen. Draw renders the background to
 * MainRenderTarget and the text to ShockwaveRenderTarget, then composites both onto the back
 * buffer.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;
using GameStateManagement;

#endregion

namespace GameStateManagement
{
    class NextLevelScreen : GameScreen
    {
        #region Fields

        const float statsSpace = 2f;

        const float rotateTime = 1.0f;
        const float rotateTimeTotal = 1.0f;
        const float zoomTime = 1.0f;
        const float startZoom = 5.0f;
        const float endZoom = 1.0f;

        /// <summary>
        /// growZoomTime is passed as the grow duration to every text effect added here. growEndZoom
        /// is the end scale only for the three-line bonus messages; the next-level prompt uses its
        /// own 1.02.
        /// </summary>
        const float growZoomTime = 0.25f;
        const float growEndZoom = 1.125f;

        /// <summary>
        /// Negative padding makes stats rows overlap the font's measured line height. Each row
        /// advances by statsFontHeight + linePadding, so if "W" measures 30 pixels high, rows sit
        /// 18 pixels apart.
        /// </summary>
        const float linePadding = -12.0f;

        /// <summary>
        /// Counted in Update calls, not milliseconds: currentTime drops by one per Update while the
        /// screen is active. If Update runs 60 times a second, 250 gives about 4.2 seconds before
        /// the auto-advance.
        /// </summary>
        int timeDelay = 250;
        int currentTime;

        /// <summary>
        /// HandleInput sets startNextLevel when start is pressed, and UpdateNormalLevel acts on it.
        /// newScreenLoading latches after LoadingScreen.Load so that the next screen is requested
        /// only once, even though the flag stays set on later frames.
        /// </summary>
        bool startNextLevel;
        bool newScreenLoading;

        TextEffects textEffects;

        Texture2D aButton;
        Vector2 aButtonPos;

        /// <summary>
        /// Both arrays are indexed by player index 0-3, so text colour follows the player rather
        /// than their rank.
        /// </summary>
        SpriteFont[] statsFonts = new SpriteFont[4];
        SpriteFont[] playerWinningFonts = new SpriteFont[4];

        SpriteFont font1;
        SpriteFont font2;
        SpriteFont font3;

        SpriteFont fontMainStatsHeading;
        SpriteFont fontStatsHeading;

        /// <summary>
        /// statsLevelTopY and statsOverallTopY are the Y of each table's column-heading row, and
        /// data rows start one statsFontHeight below them. All of these are filled in by
        /// InitNextLevelBonusMessages.
        /// </summary>
        float statsLevelTopY;
        float statsOverallTopY;
        float statsFontHeight;
        Vector2 statsMainLevelHeadingPos;
        string statsMainLevelHeadingMessage;
        Vector2 statsMainOverallHeadingPos;
        string statsMainOverallHeadingMessage;

        Vector2 winningPlayerPos;
        Vector2 winningPlayerMessagePos;
        string strWinningPlayer;

        float scorePosX;
        float playerPosX;
        float firedPosX;
        float killedPosX;
        float percentPosX;
        float splitPosX;
        float powerupsPosX;
        float powerdownsPosX;
        float ufoPosX;

        /// <summary>
        /// Pairs of sort keys and parallel player indexes filled by SortPlayersByScore. After
        /// sorting, arrSortedPlayerIndexes[0] is the overall leader and
        /// arrLevelSortedPlayerIndexes[0] leads the level.
        /// </summary>
        int[] arrSortedScores = new int[4];
        int[] arrSortedPlayerIndexes = new int[4];
        int[] arrLevelSortedScores = new int[4];
        int[] arrLevelSortedPlayerIndexes = new int[4];

        Texture2D[] playerTextures = new Texture2D[4];
        /// <summary>
        /// All four sprites are created, but only the overall leader's sprite is moved on screen,
        /// updated and drawn.
        /// </summary>
        AutomatedSprite[] playerSprites = new AutomatedSprite[4];

        /// <summary>
        /// Client area from GameLevelManager.GetClientRect. It anchors the prompt, the stats tables
        /// and the leader sprite's update bounds.
        /// </summary>
        Microsoft.Xna.Framework.Rectangle clientRect;

        #endregion

        #region Initialization

        ScrollingBackground scrollingBackground;
        TwinklingStars twinklingStars;

        /// <summary>
        /// TransitionOnTime and TransitionOffTime drive TransitionPosition and TransitionAlpha,
        /// which Draw uses to fade. currentTime starts at the full delay so the bonus countdown
        /// runs its whole length.
        /// </summary>
        public NextLevelScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.currentTime = this.timeDelay;

            this.startNextLevel = false;
        }
        #endregion

        #region Load and Unload Content
        /// <summary>
        /// Order matters here. The Init*Messages methods need font1, aButton, clientRect and
        /// textEffects already created. CalculateWinningPlayerPositions reads the sorted indexes
        /// and the sprite widths, so the sprites and SortPlayersByScore must come first.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // need to load the A-Continue icon
            aButton = ScreenManager.Game.Content.Load<Texture2D>(@"images\xboxControllerButtonA");

            // fonts
            fontMainStatsHeading = content.Load<SpriteFont>(@"fonts/FontOrange48");
            // Negative Spacing pulls glyphs closer together than the font's default, and the
            // 24-point fonts are tightened even more at -10.
            fontMainStatsHeading.Spacing = -4f;

            font1 = content.Load<SpriteFont>(@"fonts/FontYellow48");
            font1.Spacing = -4f;

            font2 = content.Load<SpriteFont>(@"fonts/FontOrange48");
            font2.Spacing = -4f;

            font3 = content.Load<SpriteFont>(@"fonts/FontGreen48");
            font3.Spacing = -4f;

            fontStatsHeading = content.Load<SpriteFont>(@"fonts/FontGreen24");
            fontStatsHeading.Spacing = -10f;

            statsFonts[0] = content.Load<SpriteFont>(@"fonts/FontYellow24");
            statsFonts[1] = content.Load<SpriteFont>(@"fonts/FontRed24");
            statsFonts[2] = content.Load<SpriteFont>(@"fonts/FontGreen24");
            statsFonts[3] = content.Load<SpriteFont>(@"fonts/FontBlue24");
            for (int i = 0; i < 4; i++)
            {
                statsFonts[i].Spacing = -10f;
            }

            playerWinningFonts[0] = content.Load<SpriteFont>(@"fonts/FontYellow48");
            playerWinningFonts[1] = content.Load<SpriteFont>(@"fonts/FontRed48");
            playerWinningFonts[2] = content.Load<SpriteFont>(@"fonts/FontGreen48");
            playerWinningFonts[3] = content.Load<SpriteFont>(@"fonts/FontBlue48");
            for (int i = 0; i < 4; i++)
            {
                playerWinningFonts[i].Spacing = -4f;
            }

            // scrolling background
            scrollingBackground = new ScrollingBackground(content, @"images\starbackground1", @"images\starparallaxbackground1", (ScreenManager.Game as Game1).ViewportWidth, (ScreenManager.Game as Game1).ViewportHeight, false);
            // Only the base star layer scrolls; the parallax layer is switched off for this
            // screen.
            scrollingBackground.DrawParallax = false;
            scrollingBackground.BackgroundScrollSpeed = -100f;

            // clientRect
            clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);

            // twinkling stars background
            twinklingStars = new TwinklingStars(clientRect, ScreenManager.Game, null);
            // Star density settings applied before LoadContent on the stars object.
            twinklingStars.MaxStars = 480;
            twinklingStars.StarCreateProbability = 300;

            twinklingStars.LoadContent();

            textEffects = new TextEffects(ScreenManager.Game);

            // A game-over visit always takes the stats path, because NextLevelType is forced to
            // LevelNormal before the switch below reads it.
            Game1 game1 = ScreenManager.Game as Game1;

            // if it's game over, we're starting a new game, next level should always be normal
            if (game1.IsGameOver)
                game1.GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelNormal;

            // Picks which text is queued in textEffects. Bonus instructions are used only for
            // Normal games heading into a UFO or Invaders bonus level; SkillShot, Blaster and
            // every other Normal level get the stats page and the start prompt.
            switch (game1.GameplayStateManager.CurrentGameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    switch (game1.GameplayStateManager.NextLevelType)
                    {
                        case GameplayStateManager.EnumLevelType.LevelBonusUFO:
                            InitUFOBonusMessages();
                            break;
                        case GameplayStateManager.EnumLevelType.LevelBonusInvaders:
                            InitInvadersBonusMessages();
                            break;
                        default:
                            InitNextLevelBonusMessages();
                            break;
                    }
                    break;
                case GameplayStateManager.EnumGameType.SkillShot:
                    InitNextLevelBonusMessages();
                    break;
                case GameplayStateManager.EnumGameType.Blaster:
                    InitNextLevelBonusMessages();
                    break;
                default:
                    break;
            }

            // to get the line height
            Vector2 testSize = fontStatsHeading.MeasureString("W");
            // Height of one heading-font line, measured from a single "W". It sets both the gap
            // from a heading row to the first data row and, with linePadding, the row step.
            statsFontHeight = testSize.Y;

            playerTextures[0] = ScreenManager.Game.Content.Load<Texture2D>(@"images\player1");
            playerTextures[1] = ScreenManager.Game.Content.Load<Texture2D>(@"images\player2");
            playerTextures[2] = ScreenManager.Game.Content.Load<Texture2D>(@"images\player3");
            playerTextures[3] = ScreenManager.Game.Content.Load<Texture2D>(@"images\player4");
            for (int i = 0; i < 4; i++)
            {
                // Sprites start far off screen at (-10000, -1000). Frame size and sheet layout
                // come from the Players constants, so these match the in-game player sprites.
                playerSprites[i] = new AutomatedSprite(playerTextures[i],
                    new Vector2(-10000f, -1000f),
                    new Point(Players.PlayerWidth, Players.PlayerHeight),
                    0,
                    new Point(0, 0),
                    new Point(Players.PlayerColumns, Players.PlayerRows),
                    Vector2.Zero, 32, null, 0);
            }

            // Sorting must happen before CalculateWinningPlayerPositions, which reads
            // arrSortedPlayerIndexes[0]. The stats column positions depend only on
            // fontStatsHeading.
            SortPlayersByScore();
            CalculateStatsHeadingPos();
            CalculateWinningPlayerPositions();

            // make sure elapsed time is 0 (in case of a previous draw
            ScreenManager.Game.ResetElapsedTime();

            game1.SoundManager.StartNextLevelMusic();
        }

        /// <summary>
        /// Sorts the players by score into the appropriate arrays, so we can display top to bottom.
        /// </summary>
        void SortPlayersByScore()
        {
            // Ranks players without a custom comparer. Positive scores are negated, so an
            // ascending sort puts the highest first. A score of 0 or less gets key i (0..3), which
            // is never negative, so non-scoring players fall after all scoring ones, in index
            // order. Example: scores {0, 500, 0, 1200} give keys {0, -500, 2, -1200}, which sort
            // to {-1200, -500, 0, 2} with indexes {3, 1, 0, 2}.
            Game1 game1 = ScreenManager.Game as Game1;
            // first, fill the arrays with the playerindex(s) padded with invalid scores
            for (int i = 0; i < 4; i++)
            {
                arrSortedPlayerIndexes[i] = i;
                if (game1.GameplayStateManager.GetScore(i) > 0)
                    arrSortedScores[i] = -game1.GameplayStateManager.GetScore(i);
                else
                    arrSortedScores[i] = i;
            }

            // Array.Sort(keys, items) reorders the index array in step with the keys. Equal keys,
            // such as two players tied on the same positive score, are not guaranteed to keep
            // their original order.
            System.Array.Sort(arrSortedScores, arrSortedPlayerIndexes);

            //========= LEVEL ===========

            for (int i = 0; i < 4; i++)
            {
                // Same ranking, but using this level's score from Stats, for the level table.
                arrLevelSortedPlayerIndexes[i] = i;
                if (game1.Stats.GetPlayerLevelScoreInt(i) > 0)
                    arrLevelSortedScores[i] = -game1.Stats.GetPlayerLevelScoreInt(i);
                else
                    arrLevelSortedScores[i] = i;
            }

            System.Array.Sort(arrLevelSortedScores, arrLevelSortedPlayerIndexes);
        }

        // draw if scores all the same - not just 2+ players!
        bool IsDraw()
        {
            // Returns true when every in-use player has the same game score. -1 marks "no score
            // seen yet". With zero or one player in use, the loop never finds a mismatch and the
            // result is true. Example: scores 100 and 100 give true; 100 then 50 returns false at
            // the second player.
            Game1 game1 = ScreenManager.Game as Game1;
            int lastScore = -1;
            int score = 0;
            for (int i = 0; i < 4; i++)
            {
                if (game1.Players.IsPlayerInUse(i))
                {
                    score = game1.GameplayStateManager.GetScore(i);
                    if (lastScore != -1 && score != lastScore)
                        return false;
                    lastScore = score;
                }
            }
            return true;
        }

        bool IsGameOver()
        {
            return (ScreenManager.Game as Game1).IsGameOver;
        }

        void CalculateWinningPlayerPositions()
        {
            bool isDraw;
            // Centres the leader's sprite and the message as one group across the viewport width
            // at a fixed Y of 500. Example: a 1280-wide viewport, 600-wide text and a 40-wide
            // sprite give posX = (1280 - 644) / 2 = 318, with the message at 362. On a tie the
            // sprite is not drawn, so the message starts where the sprite would be.
            Game1 game1 = (ScreenManager.Game as Game1);
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            isDraw = IsDraw();
            if (isDraw)
                strWinningPlayer = "ALL PLAYERS TIED!";
            else
            {
                strWinningPlayer = game1.Players.GetPlayerNameForIndex(arrSortedPlayerIndexes[0]);
                if (IsGameOver())
                    strWinningPlayer += " IS THE WINNER!";
                else
                    strWinningPlayer += " IS WINNING!";
            }
            Vector2 textSize = fontMainStatsHeading.MeasureString(strWinningPlayer);

            float playerSpriteWidth = playerSprites[arrSortedPlayerIndexes[0]].Width;
            const float spacing = 4f;
            float posX = ((screenSize.X - (textSize.X + playerSpriteWidth + spacing)) / 2);
            float posY = 500f;
            winningPlayerPos = new Vector2(posX, posY);
            // if a draw, don't offset the message
            if (isDraw)
                winningPlayerMessagePos = new Vector2(winningPlayerPos.X, posY);
            else
                winningPlayerMessagePos = new Vector2(winningPlayerPos.X + playerSpriteWidth + spacing, posY);

            // The leader's sprite is positioned even on a tie, but DrawNextLevel and
            // UpdateNormalLevel skip it in that case.
            playerSprites[arrSortedPlayerIndexes[0]].Position = winningPlayerPos;
        }

        /// <summary>
        /// Called after players have been sorted based on score. Sets up the X positions for each stats column.
        /// </summary>
        void CalculateStatsHeadingPos()
        {
            // new x-positions
            float posX = 10f;

            // Columns are laid out left to right from x = 10. Each column is as wide as a sample
            // string meant to fit its values, plus a trailing "W" as a gap where one is included.
            // The name column is fifteen W widths, and the score column allows nine digits.
            playerPosX = posX;
            Vector2 testSize = fontStatsHeading.MeasureString("WWWWWWWWWWWWWWW");
            posX += testSize.X;

            scorePosX = posX;
            testSize = fontStatsHeading.MeasureString("000000000W");
            posX += testSize.X;

            firedPosX = posX;
            testSize = fontStatsHeading.MeasureString("FIREDW");
            posX += testSize.X;

            killedPosX = posX;
            testSize = fontStatsHeading.MeasureString("HITSW");
            posX += testSize.X;

            percentPosX = posX;
            testSize = fontStatsHeading.MeasureString("100W");
            posX += testSize.X;

            splitPosX = posX;
            testSize = fontStatsHeading.MeasureString("SPLIT");
            posX += testSize.X;

            powerupsPosX = posX;
            testSize = fontStatsHeading.MeasureString("PWR+");
            posX += testSize.X;

            powerdownsPosX = posX;
            testSize = fontStatsHeading.MeasureString("PWR-");
            posX += testSize.X;

            ufoPosX = posX;
            testSize = fontStatsHeading.MeasureString("UFO");
            posX += testSize.X;
        }

        void DrawStats(SpriteBatch spriteBatch)
        {
            float posY;
            int playerIndex;
            SpriteFont font;
            Vector2 pos;

            //================================= LEVEL STATS ===================
            posY = statsLevelTopY + statsFontHeight;

            Stats stats = (ScreenManager.Game as Game1).Stats;

            playerIndex = 0;
            for (int f = 0; f < 4; f++)
            {
                // Rows go in level-score rank order, but the font is picked by player index, so
                // each player keeps their colour. All four slots are drawn, whether or not the
                // player is in use.
                playerIndex = arrLevelSortedPlayerIndexes[f];
                font = statsFonts[playerIndex];

                // name
                pos = new Vector2(playerPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerName(playerIndex), pos, Color.White);
                // score
                pos = new Vector2(scorePosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelScore(playerIndex), pos, Color.White);
                // fired
                pos = new Vector2(firedPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelFired(playerIndex), pos, Color.White);
                // killed
                pos = new Vector2(killedPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelKilled(playerIndex), pos, Color.White);
                // accuracy
                pos = new Vector2(percentPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelHitAccuracy(playerIndex), pos, Color.White);
                // splits
                pos = new Vector2(splitPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelSplits(playerIndex), pos, Color.White);
                // powerups
                pos = new Vector2(powerupsPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelPowerups(playerIndex), pos, Color.White);
                // powerdowns
                pos = new Vector2(powerdownsPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelPowerdowns(playerIndex), pos, Color.White);
                // ufo
                pos = new Vector2(ufoPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerLevelUfos(playerIndex), pos, Color.White);

                posY += statsFontHeight + linePadding;
            }

            //================================= GAME STATS ===================
            posY = statsOverallTopY + statsFontHeight;

            playerIndex = 0;
            for (int f = 0; f < 4; f++)
            {
                playerIndex = arrSortedPlayerIndexes[f];
                font = statsFonts[playerIndex];

                // name
                pos = new Vector2(playerPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerName(playerIndex), pos, Color.White);
                // score
                pos = new Vector2(scorePosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameScore(playerIndex), pos, Color.White);
                // fired
                pos = new Vector2(firedPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameFired(playerIndex), pos, Color.White);
                // killed
                pos = new Vector2(killedPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameKilled(playerIndex), pos, Color.White);
                // accuracy
                pos = new Vector2(percentPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameHitAccuracy(playerIndex), pos, Color.White);
                // splits
                pos = new Vector2(splitPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameSplits(playerIndex), pos, Color.White);
                // powerups
                pos = new Vector2(powerupsPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGamePowerups(playerIndex), pos, Color.White);
                // powerdowns
                pos = new Vector2(powerdownsPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGamePowerdowns(playerIndex), pos, Color.White);
                // ufo
                pos = new Vector2(ufoPosX, posY);
                spriteBatch.DrawString(font, stats.GetPlayerGameUfos(playerIndex), pos, Color.White);

                posY += statsFontHeight + linePadding;
            }
        }

        /// <summary>
        /// Draws one row of column titles at topY, sharing the X positions from
        /// CalculateStatsHeadingPos. The player-name column has no title. DrawNextLevel calls it
        /// once per table.
        /// </summary>
        void DrawStatsHeading(SpriteBatch spriteBatch, float topY)
        {
            Vector2 pos;

            // score
            pos = new Vector2(scorePosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "SCORE", pos, Color.White);

            // fired
            pos = new Vector2(firedPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "FIRED", pos, Color.White);

            // killed
            pos = new Vector2(killedPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "HITS", pos, Color.White);

            // accuracy
            pos = new Vector2(percentPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "%", pos, Color.White);

            // splits
            pos = new Vector2(splitPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "SPLIT", pos, Color.White);

            // powerups
            pos = new Vector2(powerupsPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "PWR+", pos, Color.White);

            // powerdowns
            pos = new Vector2(powerdownsPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "PWR-", pos, Color.White);

            // ufo
            pos = new Vector2(ufoPosX, topY);
            spriteBatch.DrawString(fontStatsHeading, "UFO", pos, Color.White);
        }

        void InitUFOBonusMessages()
        {
            string s1;
            string s2;
            string s3;

            s1 = "BONUS LEVEL";
            s2 = "SHOOT PLASMA BALLS";
            s3 = "BUT DON'T GET HIT!";

            // Centres three lines vertically around the screen middle: the first is lifted by its
            // own height and the third is pushed down by the second line's height. Every line is
            // measured with font1, though each is drawn with a different font.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize1 = font1.MeasureString(s1);
            Vector2 textSize2 = font1.MeasureString(s2);
            Vector2 textSize3 = font1.MeasureString(s3);

            Vector2 pos1 = (screenSize - textSize1) / 2;
            pos1.Y -= textSize1.Y;
            Vector2 pos2 = (screenSize - textSize2) / 2;
            Vector2 pos3 = (screenSize - textSize3) / 2;
            pos3.Y += textSize2.Y;

            // Each line becomes its own animated entry in textEffects. Update and Draw then run
            // the zoom, rotation and grow/shrink with no more work from this screen.
            textEffects.AddZoomRotateGrowShrink(font2, s1, pos1, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
            textEffects.AddZoomRotateGrowShrink(font3, s2, pos2, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
            textEffects.AddZoomRotateGrowShrink(font1, s3, pos3, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
        }

        void InitInvadersBonusMessages()
        {
            string s1;
            string s2;
            string s3;

            s1 = "BONUS LEVEL";
            s2 = "SHOOT THE FLASHING ALIEN";
            s3 = "BUT DON'T HIT THE OTHERS!";

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize1 = font1.MeasureString(s1);
            Vector2 textSize2 = font1.MeasureString(s2);
            Vector2 textSize3 = font1.MeasureString(s3);

            Vector2 pos1 = (screenSize - textSize1) / 2;
            pos1.Y -= textSize1.Y;

            Vector2 pos2 = (screenSize - textSize2) / 2;

            Vector2 pos3 = (screenSize - textSize3) / 2;
            pos3.Y += textSize2.Y;

            textEffects.AddZoomRotateGrowShrink(font2, s1, pos1, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
            textEffects.AddZoomRotateGrowShrink(font3, s2, pos2, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
            textEffects.AddZoomRotateGrowShrink(font1, s3, pos3, 0f, 1.0f, 5.0f, 1f, 1f, 1f,
                 true, growZoomTime, growEndZoom, false, true, true);
        }

        void InitNextLevelBonusMessages()
        {
            // NextLevel is the level about to start, so the level stats heading below uses one
            // less. For example, NextLevel 4 shows "Start LEVEL 4" and "LEVEL 3 STATS".
            int currentLevel = (ScreenManager.Game as Game1).GameplayStateManager.NextLevel;
            string s = "";

            if (IsGameOver())
                s = "Continue";
            else
                s = "Start LEVEL " + currentLevel;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = font1.MeasureString(s);

            float aButtonScale = 0.65f;
            float aButtonWidth = aButton.Width * aButtonScale;

            const float spacing = 4f;
            // The button and prompt text are centred together. The button width uses the same 0.65
            // scale that DrawNextLevel draws it at, so the text starts just past the button plus 4
            // pixels. The row sits 20 pixels above the client area's bottom.
            float posX = ((screenSize.X - (textSize.X + aButtonWidth + spacing)) / 2);

            float posY = clientRect.Bottom - textSize.Y - 20f;
            aButtonPos = new Vector2(posX, posY);

            Vector2 textPos = new Vector2(aButtonPos.X + aButtonWidth + spacing, posY);

            // The prompt is the only animated text on the stats page; it pulses to 1.02 scale
            // rather than growEndZoom.
            textEffects.AddZoomGrowShrink(font1, s, textPos, 0f, 0.5f, 0.1f, 1.0f, growZoomTime, 1.02f, false, true);

            s = "LEVEL " + (currentLevel - 1) + " STATS";
            statsMainLevelHeadingMessage = s;
            posY = clientRect.Top + 10;

            statsMainLevelHeadingPos = new Vector2(clientRect.Left + 10, posY);

            if (IsGameOver())
                statsMainOverallHeadingMessage = "FINAL STATS";
            else
                statsMainOverallHeadingMessage = "OVERALL STATS";
            // Layout offsets from the client top: level heading at +10, level column titles at
            // +70, overall heading at +240, and overall column titles 60 below that, at +300.
            posY = clientRect.Top + 240;

            statsMainOverallHeadingPos = new Vector2(clientRect.Left + 10, posY);

            statsLevelTopY = clientRect.Top + 70;
            statsOverallTopY = posY + 60;
        }

        // invader hit sound when zooming finishes
        public void OnFinishedZooming(object textEffects, EventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayInvaderHitNotDestroyedSound();
        }

        /// <summary>
        /// Same sound as OnFinishedZooming. The (object, EventArgs) signature lets it be attached
        /// as a standard EventHandler.
        /// </summary>
        public void OnGrowComplete(object textEffects, EventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayInvaderHitNotDestroyedSound();
        }

        public void OnShrinkComplete(object textEffects, EventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayInvaderHitNotDestroyedSound();
        }

        #endregion

        #region Update and Draw

        void UpdateNormalLevel(GameTime gameTime)
        {
            // Effects, background and stars advance every frame here, whether or not the screen is
            // active.
            textEffects.Update(gameTime);

            scrollingBackground.Update(gameTime);
            twinklingStars.Update(gameTime);

            // The leader's sprite animates only when there is a clear leader, matching the draw
            // condition in DrawNextLevel.
            if (!IsDraw())
                playerSprites[arrSortedPlayerIndexes[0]].Update(gameTime, clientRect);

            // Once start has been pressed, the music stops and the next screen loads: gameplay if
            // the game continues, or the main menu after game over. newScreenLoading blocks repeat
            // requests while the loading screen takes over.
            if (!newScreenLoading)
            {
                if (startNextLevel)
                {
                    (ScreenManager.Game as Game1).SoundManager.StopNextLevelMusic();

                    if (!IsGameOver())
                    {
                        LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer,
                            new GameplayScreen());
                        // so we dont do it again!
                        newScreenLoading = true;
                    }
                    else
                    {
                        LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer,
                            new MainMenuScreen());

                        // so we dont do it again!
                        newScreenLoading = true;
                    }
                }

            }
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // base.Update advances the screen transition that TransitionPosition and
            // TransitionAlpha report.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            Game1 game1 = ScreenManager.Game as Game1;

            // LevelNormal, SkillShot and Blaster wait for the start press. Any other level type in
            // other game types auto-advances after the frame countdown, and startNextLevel is
            // never read on that path.
            switch (game1.GameplayStateManager.NextLevelType)
            {
                case GameplayStateManager.EnumLevelType.LevelNormal:
                    UpdateNormalLevel(gameTime);
                    break;
                default:
                    if (game1.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot ||
                        game1.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
                    {
                        UpdateNormalLevel(gameTime);
                        return;
                    }

                    // Text effects keep animating even when another screen has focus; only the
                    // countdown and the background stop.
                    textEffects.Update(gameTime); 
                    // we have focus
                    if (IsActive)
                    {
                        // One tick per Update while active. With timeDelay 250, the gameplay
                        // screen is requested on the 250th active update, and later updates return
                        // early.
                        currentTime--;
                        if (currentTime <= 0)
                        {
                            // move to new game screen - or whatever...
                            if (!newScreenLoading)
                            {
                                game1.SoundManager.StopNextLevelMusic();
                                LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer,
                                        new GameplayScreen());
                                newScreenLoading = true;
                            }
                            return;
                        }
                        else
                        {
                            scrollingBackground.Update(gameTime);
                            twinklingStars.Update(gameTime);
                        }
                    }
                    break;
            }
        }

        void PauseUntilControllerPluggedIn(int playerIndex)
        {
            (ScreenManager.Game as Game1).SoundManager.PauseAllSounds();
            NewInsertControllerScreen insertControllerScreen = new NewInsertControllerScreen();
            insertControllerScreen.PlayerIndex = playerIndex;
            insertControllerScreen.PlayerName = " " + (ScreenManager.Game as Game1).Players.GetPlayerNameForIndex(playerIndex);
            ScreenManager.AddScreen(insertControllerScreen, null);
        }

        public override void HandleInput(InputState input)
        {
            // ControllingPlayer.Value throws if the screen was added with no controlling player.
            if (input == null)
                throw new ArgumentNullException("input");

            Game1 game1 = ScreenManager.Game as Game1;
            PlayerIndex controllingPlayer = ControllingPlayer.Value;

            // read for controller removal
            for (int i = 0; i < 4; i++)
            {
                // in use and removed!
                if (game1.Players.IsActivePlayer(i) && input.GamePadWasConnected[i] &&
                    !input.CurrentGamePadStates[i].IsConnected)
                    PauseUntilControllerPluggedIn(i);
            }

            PlayerIndex playerIndex;
            // Pausing is allowed for any pad when nobody is active, such as after game over;
            // otherwise only active players can pause. The pause screen gets the pressing pad as
            // its controller.
            if (input.IsPauseGame(null, out playerIndex))
            {
                // if game over - no-one is playing, so any player can pause
                if (!game1.Players.IsSomeActivePlayers() ||
                    game1.Players.IsActivePlayer((int)playerIndex))
                {
                    game1.SoundManager.PauseAllSounds();
                    ScreenManager.AddScreen(new NewPauseScreen(), playerIndex);
                }
            }
            else
            if (input.IsStartGame(null, out playerIndex))
            {
                // if no playing players, or we are in use and not dead
                if (!game1.Players.IsSomeActivePlayers() ||
                                (game1.Players.IsPlayerInUse((int)playerIndex) &&
                                !game1.Players.IsPlayerDead((int)playerIndex)))
                {
                    startNextLevel = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Three passes: background into MainRenderTarget, text into a cleared
            // ShockwaveRenderTarget, then both composited onto the back buffer.
            Game1 game1 = (ScreenManager.Game as Game1);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            game1.GraphicsDevice.SetRenderTarget(game1.MainRenderTarget);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();

            twinklingStars.Draw(gameTime, null);

            game1.GraphicsDevice.SetRenderTarget(game1.ShockwaveRenderTarget);
            // Cleared to fully transparent black so that only the drawn text shows when this
            // target is blended over the background.
            game1.GraphicsDevice.Clear(new Microsoft.Xna.Framework.Color(0, 0, 0, 0));

            // Same dispatch as in LoadContent, so each layout draws the fields its Init method
            // filled in.
            switch (game1.GameplayStateManager.CurrentGameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    switch (game1.GameplayStateManager.NextLevelType)
                    {
                        case GameplayStateManager.EnumLevelType.LevelBonusUFO:
                            DrawUfoBonusLevel(gameTime);
                            break;
                        case GameplayStateManager.EnumLevelType.LevelBonusInvaders:
                            DrawInvadersBonusLevel(gameTime);
                            break;
                        default:
                            DrawNextLevel(gameTime);
                            break;
                    }
                    break;
                case GameplayStateManager.EnumGameType.SkillShot:
                    DrawNextLevel(gameTime);
                    break;
                case GameplayStateManager.EnumGameType.Blaster:
                    DrawNextLevel(gameTime);
                    break;
                default:
                    break;
            }

            // back to the backbuffer
            game1.GraphicsDevice.SetRenderTarget(null);

            // The main target is drawn unscaled at the origin. The text target is then
            // alpha-blended at the client offsets and scaled by ClientScale, so text laid out in
            // client coordinates lands on the client area.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // draw main target
            spriteBatch.Draw(game1.MainRenderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();
            // draw shockwave target - with special graphics
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            spriteBatch.Draw(
                    game1.ShockwaveRenderTarget,
                    new Vector2(game1.ClientLeftOffset, game1.ClientTopOffset),
                    null,
                    Color.White,
                    0,
                    Vector2.Zero,
                    game1.ClientScale,
                    SpriteEffects.None, 0);

            spriteBatch.End();

            // Fades the finished frame while the screen transitions on or off, from
            // TransitionAlpha.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }  
            
            base.Draw(gameTime);
        }

        protected void DrawUfoBonusLevel(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            textEffects.Draw(gameTime, spriteBatch);
            spriteBatch.End();

            // Same transition fade as at the end of Draw, applied here after the UFO bonus text is
            // drawn.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        protected void DrawInvadersBonusLevel(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            textEffects.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }

        protected void DrawNextLevel(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // One sprite batch, in draw order: main headings, both column-heading rows, stats
            // rows, winner line, A button, prompt effect and finally the leader's sprite, so later
            // items draw on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // headings
            spriteBatch.DrawString(fontMainStatsHeading, statsMainLevelHeadingMessage, statsMainLevelHeadingPos, Color.White);
            spriteBatch.DrawString(fontMainStatsHeading, statsMainOverallHeadingMessage, statsMainOverallHeadingPos, Color.White);

            DrawStatsHeading(spriteBatch, statsLevelTopY);
            DrawStatsHeading(spriteBatch, statsOverallTopY);

            DrawStats(spriteBatch);

            // drawn winning player message thing?
            if ((ScreenManager.Game as Game1).Players.NumPlayers > 1)
            {
                // draw a draw :)
                if (IsDraw())
                    spriteBatch.DrawString(fontMainStatsHeading, strWinningPlayer, winningPlayerMessagePos, Color.White);
                else
                    spriteBatch.DrawString(playerWinningFonts[arrSortedPlayerIndexes[0]], strWinningPlayer, winningPlayerMessagePos, Color.White);
            }

            // The 0.65 scale must match aButtonScale in InitNextLevelBonusMessages, or the button
            // and the prompt text will overlap or drift apart.
            spriteBatch.Draw(aButton, aButtonPos, new Microsoft.Xna.Framework.Rectangle(0, 0, aButton.Width, aButton.Height), Color.White, 0f,
                        Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

            textEffects.Draw(gameTime, spriteBatch);
            // Same conditions as the winner line: more than one player and no tie. The sprite sits
            // just left of the message.
            if (!IsDraw() && (ScreenManager.Game as Game1).Players.NumPlayers > 1)
                playerSprites[arrSortedPlayerIndexes[0]].Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }
        #endregion
    }
}
