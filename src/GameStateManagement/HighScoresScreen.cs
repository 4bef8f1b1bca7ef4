/*
 * Shows one of three high-score tables over a scrolling star background and lets the player switch
 * between them or go back. LoadContent loads the fonts and textures, picks the table for the
 * current mode and computes the text and icon positions; switching tables recomputes only the
 * headings and swaps the table. Update runs a timer that steps fontOffset so the five coloured row
 * fonts rotate, and DrawMainHighScores uses that offset for each cell. Draw renders background and
 * stars into one render target and the text into another cleared to transparent, then draws both
 * onto the back buffer, with the text layer offset and scaled to the client area.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using IxsaNia;

#endregion

namespace GameStateManagement
{
    internal class HighScoresScreen : GameScreen
    {
        /// <summary>
        /// Selects which of the three tables is shown; the bumpers cycle Main, Blaster, SkillShot
        /// in that order and wrap at either end.
        /// </summary>
        private enum eMode
        {
            Main,
            Blaster,
            SkillShot
        }

        #region constants
        private const int colHeadingXOffset = 100;
        /// <summary>
        /// Rows drawn per table; the draw code reads indexes 0 to 9 of PlayerName, Level, Score and
        /// Difficulty, so each of those arrays in the current table needs at least this many
        /// entries.
        /// </summary>
        private const int numHighScores = 10;
        /// <summary>
        /// Five fonts are loaded, and Update wraps fontOffset at the same count, so the row colours
        /// shift through all five starting offsets before repeating.
        /// </summary>
        private const int numHighscoreFonts = 5; //we alternative between 5 "high score" fonts to give the illusion of a rainbow effect
        private const int paddingHighScores = 5;

        private const string headingMain = "HIGH SCORES";
        private const string subHeading1 = "MAIN GAME";
        private const string subHeading2 = "BLASTER BONUS";
        private const string subHeading3 = "SKILL-SHOT BONUS";

        private const string bMessage = "BACK TO MAIN MENU";

        /// <summary>
        /// The B icon's drawn size and the position maths in CalculateButtonMessagePositions both
        /// use this scale, so changing it keeps icon and message aligned.
        /// </summary>
        private const float buttonScale = 0.65f;
        private const float bumperScale = 0.33f;
        /// <summary>
        /// With five fonts, a row returns to its starting colour after 5 × 0.155 = 0.775 seconds.
        /// </summary>
        private const float timeCycleFont = 0.155f; //we change the font this often / 0.155
        #endregion

        private eMode currentMode = HighScoresScreen.eMode.Main;
       
        /// <summary>
        /// Heading and subheading Y positions are measured down from clientRect.Top, not from the
        /// viewport top.
        /// </summary>
        private float headingMainYOffset = 10f;
        private float subHeadingYOffset = 70f;

        #region backgroundParticleVariables
        private IxsaNia.ScrollingBackground scrollingBackground;
        private IxsaNia.TwinklingStars twinklingStars;
        /// <summary>
        /// Client area from GameLevelManager; it is set in LoadContent before any position is
        /// calculated, because the heading, button and bumper positions all read it.
        /// </summary>
        private Rectangle clientRect;
        #endregion

        private SpriteFont buttonFont;
        private Texture2D bButton;
        private Vector2 bButtonPos;
        private Vector2 bMessagePos;
        private Texture2D leftBumper;
        private Texture2D rightBumper;
        private Vector2 leftBumperPos;
        private Vector2 rightBumperPos;

        private SpriteFont fontHeadingMain;
        private Vector2 posHeadingMain;
        private Vector2 mainHeadingTextSize;
       
        private SpriteFont fontSubHeading;
        private string currentSubHeading;
        private Vector2 posSubHeading;
        private Vector2 subHeadingTextSize;

        private SpriteFont fontColHeading;
        /// <summary>
        /// Column titles drawn at playerPosX, levelPosX and scorePosX respectively.
        /// </summary>
        private string[] arrHeadings = { "PLAYER", "LEVEL", "SCORE" };
        private float playerPosX;
        private float levelPosX;
        private float scorePosX;
        /// <summary>
        /// Row pitch base: the height of "W" in the first row font minus 10; each row advances by
        /// this plus paddingHighScores.
        /// </summary>
        private float heightColHeadingFont;

        private Vector2 posStartHighScores;

        /// <summary>
        /// Refers to one of the three tables held by Game1.HighScores; only SetCurrentHighScores
        /// changes it, and Draw needs it set.
        /// </summary>
        private HighScores.HighScoreData currentHighScores;

        /// <summary>
        /// Filled in LoadContent in a fixed colour order: orange, red, blue, yellow, green.
        /// </summary>
        private SpriteFont[] arrFontHighScores = new SpriteFont[numHighscoreFonts];
        private float currentTimeCycleFont = timeCycleFont;
        /// <summary>
        /// Value from 0 to 4 added to each cell's font index; Update advances it, so the colours
        /// appear to move by one row per tick.
        /// </summary>
        private int fontOffset;

        private SpriteFont fontDifficulty;

        public HighScoresScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            currentMode = HighScoresScreen.eMode.Main;

            currentTimeCycleFont = timeCycleFont;
        }

        /// <summary>
        /// Static, so every instance of this screen shares one buffer; each SetString empties it
        /// before writing, so its text must be drawn or measured before the next SetString.
        /// </summary>
        private static StringBuilder sbBuffer = new StringBuilder(50);

        /// <summary>
        /// Each overload clears the buffer first and then writes through the StringBuilder Concat
        /// or ConcatFormat extension, so the buffer holds only the latest value.
        /// </summary>
        private void SetString(int val) { sbBuffer.Remove(0, sbBuffer.Length); sbBuffer.Concat(val); }
        private void SetString(string s) { sbBuffer.Remove(0, sbBuffer.Length); sbBuffer.Insert(0, s); }
        private void SetString(string strFormat, int val) { sbBuffer.Remove(0, sbBuffer.Length); sbBuffer.ConcatFormat(strFormat, val); }
        private void SetString(string strFormat, string val) { sbBuffer.Remove(0, sbBuffer.Length); sbBuffer.ConcatFormat(strFormat, val); }
        private void ClearString() { sbBuffer.Remove(0, sbBuffer.Length); }

        /// <summary>
        /// Must run after each change of currentMode, otherwise the previous table stays on screen
        /// under the new subheading; a mode outside the three cases leaves currentHighScores
        /// unchanged.
        /// </summary>
        private void SetCurrentHighScores()
        {
            switch (currentMode)
            {
                case eMode.Main:
                    currentHighScores = ((IxsaNia.Game1)ScreenManager.Game).HighScores.mainGameHighScores;
                    break;

                case eMode.Blaster:
                    currentHighScores = ((IxsaNia.Game1)ScreenManager.Game).HighScores.blasterBonusHighScores;
                    break;

                case eMode.SkillShot:
                    currentHighScores = ((IxsaNia.Game1)ScreenManager.Game).HighScores.skillShotBonusHighScores;
                    break;
                default:
                    break;
            }
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            
            buttonFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontYellow38");
            // Negative Spacing draws characters closer together than the font's own spacing;
            // MeasureString also uses it, so it is set before any Calculate method measures text.
            buttonFont.Spacing = -4f;
               
            fontHeadingMain = content.Load<SpriteFont>("fonts/FontYellow64");
            fontHeadingMain.Spacing = -4f;
            
            fontSubHeading = content.Load<SpriteFont>("fonts/FontRed54");
            fontSubHeading.Spacing = -4f;

            fontColHeading = content.Load<SpriteFont>("fonts/FontGreen48");
            fontColHeading.Spacing = -12f;

            arrFontHighScores[0] = content.Load<SpriteFont>("fonts/FontOrange38");
            arrFontHighScores[1] = content.Load<SpriteFont>("fonts/FontRed38");
            arrFontHighScores[2] = content.Load<SpriteFont>("fonts/FontBlue38");
            arrFontHighScores[3] = content.Load<SpriteFont>("fonts/FontYellow38");
            arrFontHighScores[4] = content.Load<SpriteFont>("fonts/FontGreen38");

            // All five row fonts get the same spacing, so columns laid out with font 0's
            // measurements fit every colour.
            for (int index = 0; index < numHighscoreFonts; index++ )
            {
                arrFontHighScores[index].Spacing = -8f;
            }
          
            fontDifficulty = content.Load<SpriteFont>("fonts/FontRed16");
            fontDifficulty.Spacing = -8f;

            //this is the "B button" at the bottom of the screen  
            bButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonB");

            //these are the left and right bumpers at either side of HIGH SCORES
            leftBumper = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerLeftShoulder");
            rightBumper = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerRightShoulder");

            scrollingBackground = new IxsaNia.ScrollingBackground(
                content,
                "images\\starbackground1",
                "images\\starparallaxbackground1",
                ((IxsaNia.Game1)ScreenManager.Game).ViewportWidth,
                ((IxsaNia.Game1)ScreenManager.Game).ViewportHeight,
                false);
            scrollingBackground.DrawParallax = false;
            // A negative speed lowers the offset each frame; ScrollingBackground.BackgroundOffset
            // wraps it back into range.
            scrollingBackground.BackgroundScrollSpeed = -100f;
    
            clientRect = GameLevelManager.GetClientRect((ScreenManager.Game));

            twinklingStars = new TwinklingStars(clientRect, ScreenManager.Game, null);
            twinklingStars.MaxStars = 800;
            twinklingStars.StarCreateProbability = 300; //as the current star count gets closer to the maximum, the chance of it being created declines
            twinklingStars.LoadContent();
            // The order matters: fonts, textures and clientRect are needed first, and
            // CalculateButtonMessagePositions reads posHeadingMain and mainHeadingTextSize, which
            // CalculateHeadingPositions sets.
            SetCurrentHighScores();
            CalculateHeadingPositions();
            CalculateHighScoresStartPositions();
            CalculateButtonMessagePositions();
        }

        /// <summary>
        /// Steps to the next table; only the subheading changes width, so the headings are
        /// recalculated while row and button positions stay as computed in LoadContent.
        /// </summary>
        private void CycleHighScoresRight()
        {
            switch (currentMode)
            {
                case HighScoresScreen.eMode.Main:
                    currentMode = HighScoresScreen.eMode.Blaster;
                    break;
                case HighScoresScreen.eMode.Blaster:
                    currentMode = HighScoresScreen.eMode.SkillShot;
                    break;
                case HighScoresScreen.eMode.SkillShot:
                    currentMode = HighScoresScreen.eMode.Main;
                    break;
            }
            CalculateHeadingPositions();

            ((IxsaNia.Game1)(ScreenManager.Game)).SoundManager.PlayCycleHighScoresSound();
            SetCurrentHighScores();
        }

        /// <summary>
        /// Mirror of CycleHighScoresRight: Main goes to SkillShot and Blaster goes back to Main.
        /// </summary>
        private void CycleHighScoresLeft()
        {
            switch (currentMode)
            {
                case HighScoresScreen.eMode.Main:
                    currentMode = HighScoresScreen.eMode.SkillShot;
                    break;
                case HighScoresScreen.eMode.Blaster:
                    currentMode = HighScoresScreen.eMode.Main;
                    break;
                case HighScoresScreen.eMode.SkillShot:
                    currentMode = HighScoresScreen.eMode.Blaster;
                    break;
            }
            CalculateHeadingPositions();

            ((IxsaNia.Game1)(ScreenManager.Game)).SoundManager.PlayCycleHighScoresSound();
            SetCurrentHighScores();
        }

        private void CalculateButtonMessagePositions()
        {
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 bMessageSize = buttonFont.MeasureString(bMessage);

            // Centres the icon and message as one unit. Example: viewport 1280, icon 100 px wide
            // (65 px at 0.65), message 400 px gives X = (1280 − 65 − 400) / 2 + 10 = 417.5; Y puts
            // the scaled icon's bottom 20 px above the client area's bottom.
            bButtonPos = new Vector2((viewportSize.X - bButton.Width * buttonScale - bMessageSize.X) / 2 + 10,
                                      (float)clientRect.Top + (float)clientRect.Height - bButton.Height * buttonScale - 20f);

            // The message starts 10 px right of the scaled icon and sits 10 px lower than it.
            bMessagePos = new Vector2(bButtonPos.X + bButton.Width * buttonScale + 10f, (float)clientRect.Top + (float)clientRect.Height - bButton.Height * buttonScale - 10f);

            // The bumpers flank the main heading 10 px from each side and 20 px below its top; the
            // left one is shifted by its own scaled width so its right edge lands 10 px from the
            // heading.
            leftBumperPos = new Vector2(posHeadingMain.X - (leftBumper.Width * bumperScale + 10f),
                                        posHeadingMain.Y + 20f);
            rightBumperPos = new Vector2(posHeadingMain.X + mainHeadingTextSize.X + 10f,
                                        posHeadingMain.Y + 20f);
        }

        private void CalculateHeadingPositions()
        {
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            mainHeadingTextSize = fontHeadingMain.MeasureString(headingMain);
            // Centred on the full viewport width, not on clientRect.
            posHeadingMain = new Vector2(
                (viewportSize.X - mainHeadingTextSize.X) / 2f,
                clientRect.Top + headingMainYOffset);

            // Default in case currentMode holds none of the three cases.
            currentSubHeading = subHeading1;
            switch (currentMode)
            {
                case HighScoresScreen.eMode.Main:
                    currentSubHeading = subHeading1;
                    break;
                case HighScoresScreen.eMode.Blaster:
                    currentSubHeading = subHeading2;
                    break;
                case HighScoresScreen.eMode.SkillShot:
                    currentSubHeading = subHeading3;
                    break;
            }
            
            subHeadingTextSize = fontSubHeading.MeasureString(currentSubHeading);
            posSubHeading = new Vector2(
                (viewportSize.X - subHeadingTextSize.X) / 2f,
                clientRect.Top + subHeadingYOffset);
        }

        private void CalculateHighScoresStartPositions()
        {
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 partialStringSize;
            partialStringSize = arrFontHighScores[0].MeasureString("W");

            heightColHeadingFont = partialStringSize.Y - 10f;

            // Height of the header row plus ten score rows. Example: a "W" 50 px tall gives a row
            // height of 40, so (40 + 5) × 11 = 495; with a 720 px viewport the block starts at
            // (720 − 495) / 2 = 112.5, centred on the whole viewport height.
            float totalSizeHighScoresAreaY = (heightColHeadingFont + paddingHighScores) * (numHighScores + 1);

            posStartHighScores = new Vector2(
                clientRect.Left + colHeadingXOffset,
                (viewportSize.Y - totalSizeHighScoresAreaY) / 2f);
            
            float currOffx = posStartHighScores.X;
            playerPosX = currOffx;

            // The player column is as wide as fifteen "W" characters in font 0 and the level
            // column as wide as six, so names and levels up to those widths stay inside their
            // column.
            partialStringSize = arrFontHighScores[0].MeasureString("WWWWWWWWWWWWWWW");
            currOffx += partialStringSize.X;
            levelPosX = currOffx;

            partialStringSize = arrFontHighScores[0].MeasureString("WWWWWW");
            currOffx += partialStringSize.X;
            scorePosX = currOffx;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            IxsaNia.Game1 game = ScreenManager.Game as IxsaNia.Game1;

            // The three checks are independent, so the later checks and base.HandleInput still run
            // in the same call after ExitScreen, and a back press and a cycle in one frame both
            // take effect.
            if (input.IsBack(null, out playerIndex))
            {
                game.SoundManager.PlayBackToMainMenuSound();
                ExitScreen();
            }

            if (input.IsHighScoresRight(null, out playerIndex))
            {
                CycleHighScoresRight();
            }

            if (input.IsHighScoresLeft(null, out playerIndex))
            {
                CycleHighScoresLeft();
            }

            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float secondsElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Countdown timer: on reaching zero it is reset to the full period instead of carrying
            // the overshoot, so each tick lasts at least 0.155 s; fontOffset wraps from 4 to 0.
            currentTimeCycleFont -= secondsElapsed;
            if (currentTimeCycleFont <= 0)
            {
                currentTimeCycleFont = timeCycleFont;
                fontOffset = (fontOffset + 1) % numHighscoreFonts;
            }
            // Background and stars advance on every update, whatever the focus and covering flags
            // are.
            scrollingBackground.Update(gameTime);            
            twinklingStars.Update(gameTime);
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            IxsaNia.Game1 game = ScreenManager.Game as IxsaNia.Game1;

            // Pass 1: background and stars go into MainRenderTarget.
            game.GraphicsDevice.SetRenderTarget(game.MainRenderTarget);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();

            twinklingStars.Draw(gameTime, null);

            // Pass 2: text and icons go into ShockwaveRenderTarget, cleared to fully transparent
            // so that only drawn pixels cover the background when the layers are combined.
            game.GraphicsDevice.SetRenderTarget(game.ShockwaveRenderTarget);
            game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

            spriteBatch.Begin();
           
            DrawMainHighScores(gameTime, spriteBatch);

            //draw bottom left "B" button and its message
           
            spriteBatch.Draw(bButton, bButtonPos, new Rectangle(0, 0, bButton.Width, bButton.Height),
                      Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

            spriteBatch.DrawString(buttonFont, bMessage, bMessagePos, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

            spriteBatch.End();

            // Pass 3: back to the back buffer; the main target is drawn unscaled at the origin,
            // then the text layer over it.
            game.GraphicsDevice.SetRenderTarget(null);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(game.MainRenderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();
            // The text layer is drawn in its own batch with a source blend of One and a
            // destination of InverseSourceAlpha (AlphaBlend), so it is treated as premultiplied
            // alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            Texture2D renderShockwaveTexture = game.ShockwaveRenderTarget;
            // Placed at the client offset and scaled by ClientScale, so the layout computed in
            // client coordinates lines up with the client area of the window.
            spriteBatch.Draw(
               renderShockwaveTexture, 
               new Vector2(game.ClientLeftOffset, game.ClientTopOffset), 
               null, 
               Color.White,
               0,
               Vector2.Zero,
               game.ClientScale,
               SpriteEffects.None,
               0);
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws headings, bumpers and the three columns, then makes a second pass that adds the
        /// difficulty labels after the level numbers.
        /// </summary>
        private void DrawMainHighScores(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(fontHeadingMain, headingMain, posHeadingMain, Color.White);
            spriteBatch.Draw(leftBumper, leftBumperPos, new Rectangle(0, 0, leftBumper.Width, leftBumper.Height),
                                  Color.White, 0, Vector2.Zero, bumperScale, SpriteEffects.None, 0);
            spriteBatch.Draw(rightBumper, rightBumperPos, new Rectangle(0, 0, rightBumper.Width, rightBumper.Height),
                                 Color.White, 0, Vector2.Zero, bumperScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(fontSubHeading, currentSubHeading, posSubHeading, Color.White);
                        
            float currPosY = posStartHighScores.Y + 10f;
            spriteBatch.DrawString(fontColHeading, arrHeadings[0], new Vector2(playerPosX, currPosY), Color.White );
            spriteBatch.DrawString(fontColHeading, arrHeadings[1], new Vector2(levelPosX, currPosY), Color.White );
            spriteBatch.DrawString(fontColHeading, arrHeadings[2], new Vector2(scorePosX, currPosY), Color.White );
            // An extra 10 px gap sits below the column headings before the first row.
            currPosY += paddingHighScores + heightColHeadingFont + 10f;

            float posHighScoresY = currPosY;
            // Tracks the longest level text across all rows; it starts at -1 so the first row
            // always sets it.
            int maxLevelStringSize = -1;

            for (int index = 0; index < numHighScores; index++ )
            {
                // Each column adds 0, 1 or 2 to the row's font index, so neighbouring cells differ
                // and each row is one colour ahead of the row above. Example: fontOffset 3, row 4
                // gives player (4 + 3) % 5 = 2 (blue), level 3 (yellow) and score 4 (green).
                spriteBatch.DrawString(arrFontHighScores[(index + fontOffset) % numHighscoreFonts], currentHighScores.PlayerName[index], new Vector2(playerPosX, currPosY), Color.White);

                SetString(currentHighScores.Level[index]);
                spriteBatch.DrawString(arrFontHighScores[(index + 1 + fontOffset) % numHighscoreFonts], sbBuffer, new Vector2(levelPosX, currPosY), Color.White);
                // Refills the buffer with the level; its length is the level's printed character
                // count, which sizes the difficulty column.
                SetString(currentHighScores.Level[index]);
                int levelStringSize = sbBuffer.Length;
                if (levelStringSize > maxLevelStringSize)
                {
                    maxLevelStringSize = levelStringSize;
                }

              
                SetString(currentHighScores.Score[index]);
                spriteBatch.DrawString(arrFontHighScores[(index + 2 + fontOffset) % numHighscoreFonts], sbBuffer, new Vector2(scorePosX, currPosY), Color.White);
                currPosY += paddingHighScores + heightColHeadingFont;
            }

            ClearString();
            // Builds one "0" per character of the longest level (levels 7 and 12 give "00") and
            // measures it in font 0, so every difficulty label starts at the same X just past the
            // widest level number.
            for (int index = 0; index < maxLevelStringSize; index++ )
            {
                sbBuffer.Insert(index, "0");
            }
            Vector2 levelNumberMaxSize = arrFontHighScores[0].MeasureString(sbBuffer);

            // Restarts at the first score row so each label lines up with its row.
            currPosY = posHighScoresY;
            for (int index = 0; index < numHighScores; index++ )
            {
                Vector2 posDifficulty = new Vector2(levelPosX + levelNumberMaxSize.X, currPosY + 12); //+ 12 is to get the text in line with the smaller level numbers
                
                // Difficulty entries are text, written after a dash.
                SetString (" - {0}", currentHighScores.Difficulty[index]);
                spriteBatch.DrawString(fontDifficulty, sbBuffer, posDifficulty, Color.White);

                currPosY += paddingHighScores + heightColHeadingFont;
            }
        }
    }
}
