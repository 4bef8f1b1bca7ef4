/*
 * Runs a timed UFO bonus level as a state machine: UpdateMain dispatches on CurrentGameState every
 * frame, and DrawMain picks the draw routine that matches the state. LoadMyContent builds every
 * gameplay component, the fonts and, for the Blaster game type, a time bar, then calls
 * DoGameStart. In Blaster, UpdateInGame counts currentTimeToLast down, switches the music to fast
 * and shows a large digit countdown in the last ten seconds, and moves to NextLevelStart with
 * bonusLevelClear set when time runs out. A player hit passes through PlayerHitStart, PlayerHit
 * and PlayerHitEnd and also ends in NextLevelStart, where AddBonusOverText queues the end message.
 * DoNextLevel and DoGameOver both save the Blaster bonus high scores and load a NextLevelScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace IxsaNia
{
    /// <summary>
    /// Overrides the GameLevelManager update, draw and level-transition hooks; the shared
    /// components it uses (ufo, trails, playerBullets and the rest) are not declared here and are
    /// filled in by LoadMyContent.
    /// </summary>
    class UFOBonusLevelManager:GameLevelManager
    {
        /// <summary>
        /// Passed unchanged to the TextEffects zoom-rotate calls in AddBonusOverText, for both the
        /// main end message and the let-down message.
        /// </summary>
        const    float   zoomTime = 1.0f;
        const    float   startZoom = 0.10f;
        const    float   endZoom = 1.0f;        
        const    float   growZoomTime = 0.25f;
        /// <summary>
        /// Used only by the let-down message, through AddZoomRotateGrowShrink.
        /// </summary>
        const    float   growEndZoom = 1.125f;        
        const    float   rotateTime = 0.25f;
        const    float   rotateTimeTotal = 1.0f;
        /// <summary>
        /// Seconds that UpdateNextLevel counts down before the let-down message starts updating and
        /// drawing; the constructor copies it into currentLetDownDelay.
        /// </summary>
        const    float   letDownDelay = 1.0f;
        /// <summary>
        /// Pixel layout of the Blaster time bar: it sits yOffsetProgressBar below
        /// PlayerLives.LifeLineY, is widthProgressBar by heightProgressBar, and starts right after
        /// the strProgress label.
        /// </summary>
        int yOffsetProgressBar = 4;
        int widthProgressBar = 250;
        int heightProgressBar = 24;

        const    string  strProgress = "TIME REMAINING:";
        /// <summary>
        /// Applied both when measuring the digit for centring in UpdateInGame and when drawing it
        /// in DrawInGame, so the two must stay in step.
        /// </summary>
        const float     scaleCountDownFont = 6;


        /// <summary>
        /// Set the first time ten seconds or less remain, so SetUfoBonusMusicSpeedFast is called
        /// only once per level.
        /// </summary>
        bool            isMusicFast = false;
        SpriteFont      font1;
        float           currentLetDownDelay;
        TextEffects     textLetDown;
        /// <summary>
        /// Seconds left in the bonus level. UpdateInGame decrements it only under the Blaster game
        /// type, and it also gives the progress bar its maximum and value.
        /// </summary>
        float           currentTimeToLast;
        /// <summary>
        /// Set to true only when the timer runs out outside trial mode. AddBonusOverText reads it
        /// to choose between the clear and the over message.
        /// </summary>
        bool            bonusLevelClear;

        /// <summary>
        /// Created only for the Blaster game type, and read only under the same check in
        /// UpdateInGame and DrawMain.
        /// </summary>
        Progress.ProgressBar progressBar;

        SpriteFont      fontProgress;
        Vector2         posProgressString;

        SpriteFont      fontCountDown;
        Vector2         posCountDown;
        /// <summary>
        /// The digit shown in the last ten seconds. A value of -1 means no countdown yet, and
        /// DrawInGame draws only values of 0 or more. prevCountDownVal holds the digit for which
        /// the sound was last played and the position last computed.
        /// </summary>
        int             countDownVal=-1;
        int             prevCountDownVal=-1;
        /// <summary>
        /// Makes the trial check in UpdateMain act once: it becomes true on the first update
        /// whether or not a message was shown.
        /// </summary>
        bool            trialMessageShown=false;

        public UFOBonusLevelManager(Game game):base(game)
        {
            currentLetDownDelay = letDownDelay;
            bonusLevelClear = false;

            // The time budget is read at construction, so progressBar.maximum in LoadMyContent
            // gets the full starting time before any countdown.
            currentTimeToLast = theGame.GameplayStateManager.GetBlasterBonusTimeToLast();
            

            // Both start at -1, so no digit is drawn and no countdown sound plays until ten
            // seconds or less remain.
            countDownVal =prevCountDownVal=-1;
        }

        public    override    void    Initialize()
        {
            base.Initialize();
        }

        protected override void StartGameplayMusic()
        {
            SoundManager.StartUfoBonusMusic();
        }


        protected    override    void    LoadMyContent()
        {
            StartGameplayMusic();

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // clientRect goes to every component constructor below, so it must be set first.
            this.clientRect = GetClientRect(Game);

            scoreComponent = new GameProgressComponent(clientRect, Game, this);
            scoreComponent.LoadContent();

            floatingScores = new FloatingScores(clientRect, Game, this);
            floatingScores.LoadContent();

            powerUpBalls = new PowerUpBalls(clientRect, Game, this);
            powerUpBalls.LoadContent();

            trails = new Trails(clientRect, Game, this);
            trails.LoadContent();

            ufo = new UFO(clientRect, Game, this);
            ufo.LoadContent();

            particlesManager = new ParticlesManager(clientRect, Game, this);
            particlesManager.LoadContent();

            theGame.Players.GameLevelManager=this;
            theGame.Players.Reset();

            smallExplosions = new SmallExplosions(clientRect, Game, this);
            smallExplosions.LoadContent();

            // Life counts are read for player slots 0 to 3, together with the player width,
            // height, column and row constants from Players.
            playerLives = new PlayerLives(clientRect, Game, gameplayStateManager.GetNumLivesRemaining(0),
                                                            gameplayStateManager.GetNumLivesRemaining(1),
                                                            gameplayStateManager.GetNumLivesRemaining(2),
                                                            gameplayStateManager.GetNumLivesRemaining(3),
                                                            IxsaNia.Players.PlayerWidth, IxsaNia.Players.PlayerHeight,
                                                        IxsaNia.Players.PlayerColumns,IxsaNia.Players.PlayerRows);

            playerBullets = new PlayerBullets(clientRect, Game, this);
            playerBullets.LoadContent();

            playerExplosion = new PlayerExplosion(clientRect, Game, this);
            playerExplosion.LoadContent();

            twinklingStars = new TwinklingStars(clientRect, Game, this);
            twinklingStars.LoadContent();

            textEffectsLevelClear = new TextEffects(Game);
            textEffectsGameOver = new TextEffects(Game);

            AddJoinGameText();
            
            font1 = Game.Content.Load<SpriteFont>("fonts/FontGreen54");
            font1.Spacing = -4;

            popOutAlien = new PopOutAlien(clientRect, Game, this);
            popOutAlien.LoadContent();

            rumblers = new Rumblers();

            textLetDown = new TextEffects(theGame);

            // Indexed by player slot; AddBonusOverText uses the let-down player's index to pick
            // the font for that player's message.
            playerFonts[0] = Game.Content.Load<SpriteFont>("fonts/FontYellow54");
            playerFonts[1] = Game.Content.Load<SpriteFont>("fonts/FontRed54");
            playerFonts[2] = Game.Content.Load<SpriteFont>("fonts/FontGreen54");
            playerFonts[3] = Game.Content.Load<SpriteFont>("fonts/FontBlue54");

            // Every index below GameConstants.MaxPlayers needs a font loaded above, or setting
            // Spacing throws on a null entry.
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                playerFonts[i].Spacing = -4;
            }

            fontGameOver = Game.Content.Load<SpriteFont>("fonts/FontYellow64");
            fontGameOver.Spacing = -4;

            //Progress bar
            if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
            {
                // Layout example: with a 1280-pixel-wide viewport and a 200-pixel label, the label
                // X is (1280 - (250 + 200)) / 2 = 415, so the bar spans 615 to 865.
                Viewport viewport1 = ScreenManager.GraphicsDevice.Viewport;

                Vector2 viewportSize = new Vector2(viewport1.Width, viewport1.Height);

                fontProgress = Game.Content.Load<SpriteFont>("fonts/FontRed24");
                fontProgress.Spacing = -8;
                Vector2 progressStringMetrics = fontProgress.MeasureString(strProgress);

                // The label and the bar are centred together as one block of label width plus
                // widthProgressBar.
                posProgressString = new 
                    Vector2((viewportSize.X-(widthProgressBar+progressStringMetrics.X))/2,
                                          (PlayerLives.LifeLineY+yOffsetProgressBar));

                // The bar starts exactly where the label ends and shares its Y.
                Rectangle rectProgress =
                       new Rectangle((int)(posProgressString.X + progressStringMetrics.X),
                                   PlayerLives.LifeLineY + yOffsetProgressBar,
                          widthProgressBar, heightProgressBar);

                progressBar = new Progress.ProgressBar(theGame, rectProgress);

                progressBar.minimum = 0;
                // The bar's range runs from 0 to the starting time; UpdateInGame writes the
                // remaining seconds into value, so it falls from maximum toward minimum over the
                // level.
                progressBar.maximum = currentTimeToLast;
                progressBar.borderThicknessOuter = 1;
                progressBar.borderThicknessInner = 0;
                progressBar.borderColorInner = Color.White;
                progressBar.borderColorOuter = Color.White;
                progressBar.fillColor = Color.Red;
            }

            // Loaded for every game type, though DrawInGame draws the countdown only for Blaster.
            fontCountDown = Game.Content.Load<SpriteFont>("fonts/FontRed64");
            fontCountDown.Spacing = -8;

            // Forces a full collection after all content is loaded and before DoGameStart begins
            // play.
            GC.Collect();
            DoGameStart();
        }

        /// <summary>
        /// Queues the end-of-level text: a centred main message, and for Blaster with more than one
        /// active player a second message naming the player who caused the end.
        /// </summary>
        void    AddBonusOverText()
        {
            string      text;
            // Cleared Blaster gives the bonus clear text, cleared other types the plain level
            // clear text, and anything else, such as a player hit, gives the over text.
            if (bonusLevelClear)
            {
                if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
                {
                    text = "BONUS LEVEL CLEAR.  NICE ONE!";
                }
                else
                {
                    text = "LEVEL CLEAR.  NICE ONE!";
                }
            }
            else
            {
                text = "BONUS LEVEL OVER";
            }


            Viewport    viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize=new Vector2(viewport.Width,viewport.Height);
            Vector2 textSize = font1.MeasureString(text);

            // Centres the text: a 600 by 60 message on a 1280 by 720 viewport lands at (340, 330).
            Vector2 textPos = (viewportSize - textSize) / 2.0f;
          
            textEffectsLevelClear.AddZoomRotate(font1,text, textPos,0, zoomTime, startZoom, endZoom, growZoomTime, 
                                               rotateTimeTotal, true,false,false);

            // The message naming the player who messed up is added only when more than one player
            // is active and the game type is Blaster.
            if ((theGame.Players.GetNumActivePlayers() > 1) && (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster))
            {
                // LetDownPlayerIndex comes from the base class. A value of -1 skips the message;
                // any other value both names the player and indexes playerFonts.
                int     letDownPlayerIndex = this.LetDownPlayerIndex;
                if (letDownPlayerIndex != -1)
                {
                    string     letDownMsg = theGame.Players.GetPlayerNameForIndex(letDownPlayerIndex);
                    letDownMsg += " MESSED UP!";

                    textSize = playerFonts[letDownPlayerIndex].MeasureString(letDownMsg);
                    textPos = (viewportSize - textSize) / 2.0f;

                    textPos.Y += 60;

                    // UpdateNextLevel and DrawNextLevel touch textLetDown only once
                    // currentLetDownDelay has run out, so this message appears about letDownDelay
                    // seconds after the main one.
                    textLetDown.AddZoomRotateGrowShrink(playerFonts[letDownPlayerIndex], letDownMsg, textPos, 0,
                                        zoomTime, startZoom, endZoom, growZoomTime,
                                       rotateTimeTotal, true, growZoomTime, growEndZoom, false, false,true);
                }
            }
        }

        protected override void UpdateMain(GameTime gameTime)
        {
            // The trial message is shown at most once, and only for the Blaster type. Outside
            // trial mode the flag is set at once, so the check stops mattering.
            if (!trialMessageShown && Guide.IsTrialMode)
            {
                //Show trial message
                if (theGame.GameplayStateManager.CurrentGameType==GameplayStateManager.EnumGameType.Blaster)
                {
                    TrialMessages.ShowBlasterTrialMessage(ScreenManager, false);
                }
                trialMessageShown = true;
                
            }
            else
            {
                if (!Guide.IsTrialMode)
                {
                    trialMessageShown = true;
                }
            }


            // Join text is updated only while a player can join, which matches the condition for
            // drawing it in DrawInGame.
            if (gamePlayScreen.CanPlayerJoin())
                textEffectsJoinGame.Update(gameTime);

            // Rumblers update every frame in every state, even when no state case runs.
            rumblers.Update(gameTime);
            // States without a case here, such as GameOverEnd after DoGameOver, run no per-state
            // update.
            switch (CurrentGameState)
            {
                case GameState.InGame:
                    UpdateInGame(gameTime);
                    break;
                
                case GameState.PlayerHitStart:
                    UpdatePlayerHitStart(gameTime);
                    break;

                case GameState.PlayerHit:
                    UpdatePlayerHit(gameTime);
                    break;

                case GameState.PlayerHitEnd:
                    UpdatePlayerHitEnd(gameTime);
                    break;

                case GameState.GameOverStart:
                    UpdateGameOverStart(gameTime);
                    break;

                case GameState.GameOver:
                    UpdateGameOver(gameTime);
                    break;

                case GameState.NextLevelStart:
                    UpdateNextLevelStart(gameTime);
                    break;

                case GameState.NextLevel:
                    UpdateNextLevel(gameTime);
                    break;

            }


            //-------------------------------
            //Shockwave - update
            if ((screenManager.Game as Game1).UseMainGameRenderTarget)
            {

                //-------------------------------
                //Shockwave - Shader
                if (shaderBrighten.IsEnabled)
                {
                    // The brighten shader is updated only when the main render target is in use
                    // and the shader is enabled, the same pair of conditions DrawMain checks
                    // before drawing it.
                    shaderBrighten.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// A one-frame setup state: it restores the normal music speed, arms the game over timer,
        /// queues the game over text and then hands over to GameOver.
        /// </summary>
        void UpdateGameOverStart(GameTime gameTime)
        {
            theGame.SoundManager.SetUfoBonusMusicSpeedNormal();

            // UpdateGameOver subtracts 1 per update, so gameOverDelay counts update calls rather
            // than seconds.
            gameOverTime = gameOverDelay;
            AddGameOverText();

            CurrentGameState = GameState.GameOver;
            
        }
        /// <summary>
        /// While the timer runs, effects and the UFO keep moving, but players and player lives are
        /// not updated. DoGameOver runs on the first update where the count reaches 0.
        /// </summary>
        void UpdateGameOver(GameTime gameTime)
        {
            gameOverTime--;
            if (gameOverTime > 0)
            {
                SoundManager.Update(gameTime);
                powerUpBalls.Update(gameTime);
                floatingScores.Update(gameTime);
                playerBullets.Update(gameTime);
                playerExplosion.Update(gameTime);
                smallExplosions.Update(gameTime);
                twinklingStars.Update(gameTime);
                ufo.Update(gameTime);
                particlesManager.Update(gameTime);
                trails.Update(gameTime);
                popOutAlien.Update(gameTime);
                scoreComponent.Update(gameTime);

                textEffectsGameOver.Update(gameTime);
            }
            else
            {

                DoGameOver();
            }
        }

        /// <summary>
        /// Leaves the level: it stops rumble, frees resources and sounds, flags game over, saves
        /// the Blaster bonus high scores, then loads a NextLevelScreen.
        /// </summary>
        protected override void DoGameOver()
        {
            Rumblers.StopAndRemoveAll();

            // GameOverEnd has no case in UpdateMain, so nothing in this level updates while the
            // loading screen takes over.
            CurrentGameState = GameState.GameOverEnd;

            theGame.GraphicsDevice.SetRenderTarget(null);

            FreeResources();
            SoundManager.StopAllSounds();


            //Go to game over state
            theGame.IsGameOver = true;

            theGame.GameplayStateManager.SaveAllNewBlasterBonusHighScores();
            
            LoadingScreen.Load(screenManager, false,ControllingPlayer,new NextLevelScreen());
        }

        /// <summary>
        /// Runs the countdown for Blaster and then updates every gameplay component. In other game
        /// types only the component updates run, so no timer ends the level here.
        /// </summary>
        protected    override    void UpdateInGame(GameTime gameTime)
        {

            if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)

            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Elapsed time is in seconds, so currentTimeToLast is too.
                currentTimeToLast -= elapsed;

                if (currentTimeToLast <= 0.0f)
                {
                    // Outside trial mode, running out of time counts as a clear, and the return
                    // skips the rest of the frame. In trial mode the state becomes GameOverStart,
                    // but this frame still runs the code below.
                    if(!Guide.IsTrialMode)
                    { 
                        //no time left - go to next level
                        theGame.SoundManager.SetUfoBonusMusicSpeedNormal();
                        CurrentGameState = GameState.NextLevelStart;
                        bonusLevelClear = true;
                        return;
                    }
                    else
                    { 
                        CurrentGameState = GameState.GameOverStart;
                    }
                }

                //Update progress bar
                progressBar.value = currentTimeToLast;
                progressBar.Update(gameTime);

                // Below ten seconds the digit is the remaining time rounded up: 9.4 gives 9,
                // exactly 9.0 also gives 9, and 10.0 gives 10. A value of 0 comes only from zero
                // or less, which gets this far only in trial mode.
                if (currentTimeToLast <= 10.0f) //10 secs left
                {
                    if (isMusicFast == false)
                    {
                        theGame.SoundManager.SetUfoBonusMusicSpeedFast();
                        isMusicFast = true;
                    }


                    if(currentTimeToLast>9.0f)
                    {
                		countDownVal = 10;
                    }
                    else if(currentTimeToLast>8.0f)
                    {
                        countDownVal = 9;
                    }
                    else if (currentTimeToLast > 7.0f)
                    {
                        countDownVal = 8;
                    }
                    else if (currentTimeToLast > 6.0f)
                    {
                        countDownVal = 7;
                    }
                    else if (currentTimeToLast > 5.0f)
                    {
                        countDownVal = 6;
                    }
                    else if (currentTimeToLast > 4.0f)
                    {
                        countDownVal = 5;
                    }
                    else if (currentTimeToLast > 3.0f)
                    {
                        countDownVal = 4;
                    }
                    else if (currentTimeToLast > 2.0f)
                    {
                        countDownVal = 3;
                    }
                    else if (currentTimeToLast > 1.0f)
                    {
                        countDownVal = 2;
                    }
                    else if (currentTimeToLast > 0.0f)
                    {
                        countDownVal = 1;
                    }
                    else
                    {
                        countDownVal = 0;
                    }
                }

                // The sound and the position are recomputed only when the digit changes, first
                // from -1 to 10. Example: a 40 by 60 digit scaled by 6 becomes 240 by 360, which
                // centres at (520, 180) on a 1280 by 720 viewport.
                if (countDownVal != prevCountDownVal)
                {
                    theGame.SoundManager.PlayCountDownSound();
                    prevCountDownVal = countDownVal;

                    Viewport viewport1 = ScreenManager.GraphicsDevice.Viewport;

                    Vector2 viewportSize = new Vector2(viewport1.Width, viewport1.Height);
                    Vector2 countDownvalMetrics = fontCountDown.MeasureString(countDownVal.ToString())*scaleCountDownFont;

                    posCountDown = (viewportSize - countDownvalMetrics) / 2;
                }
            }

            // Every component updates on each in-game frame, for all game types.
            SoundManager.Update(gameTime);
            powerUpBalls.Update(gameTime);
            floatingScores.Update(gameTime);
            theGame.Players.Update(gameTime);
            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            playerLives.Update(gameTime);
            twinklingStars.Update(gameTime);
            ufo.Update(gameTime);
            particlesManager.Update(gameTime);
            trails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);
        }

        protected    override    void UpdateNextLevelStart(GameTime gameTime)
		{
            // nextLevelTime is assigned after the base call, so the end screen lasts 5 seconds
            // whatever the base sets.
            base.UpdateNextLevelStart(gameTime);
            nextLevelTime = 5.0f;

            AddBonusOverText();
        }

        protected  override  void    UpdatePlayerHitStart(GameTime gameTime)
        {
            // No setup is done for a hit in this level; the state moves straight to PlayerHit.
            CurrentGameState = GameState.PlayerHit;
        }

        /// <summary>
        /// Effects, bullets and the UFO keep running, but players, lives and stars are not updated.
        /// currentPlayerHitTime is set outside this class and counted down here in seconds.
        /// </summary>
        protected override void UpdatePlayerHit(GameTime gameTime)
        {
            powerUpBalls.Update(gameTime);
            floatingScores.Update(gameTime);
            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            ufo.Update(gameTime);
            particlesManager.Update(gameTime);
            trails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);


            currentPlayerHitTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (currentPlayerHitTime < 0)
            {
                CurrentGameState = GameState.PlayerHitEnd;
            }
        }

        protected override void UpdatePlayerHitEnd(GameTime gameTime)
        {
            powerUpBalls.Update(gameTime);
            floatingScores.Update(gameTime);
            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            twinklingStars.Update(gameTime);
            ufo.Update(gameTime);
            particlesManager.Update(gameTime);
            trails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);

            // The level waits until every bullet and player explosion sprite has finished before
            // resetting players.
            if (playerBullets.NumActiveBullets > 0)
                return;

            if (playerExplosion.NumActiveSprites > 0)
                return;

            theGame.Players.ResetExplodingPlayers();

            theGame.Players.ResetPlayerPositions();
            // A hit ends the bonus level. bonusLevelClear is still false here, so AddBonusOverText
            // shows the over message.
            CurrentGameState = GameState.NextLevelStart;
        }

        protected    override    void UpdateNextLevel(GameTime gameTime)
        {
            this.nextLevelTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (this.nextLevelTime > 0)
            {
                // Counts down the let-down delay only while the end screen is still running.
                if (currentLetDownDelay > 0)
                {
                    currentLetDownDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                this.SoundManager.Update(gameTime);
                powerUpBalls.Update(gameTime);
                playerExplosion.Update(gameTime);
                floatingScores.Update(gameTime);
                playerBullets.Update(gameTime);
                smallExplosions.Update(gameTime);
                twinklingStars.Update(gameTime);
                ufo.Update(gameTime);
                particlesManager.Update(gameTime);
                trails.Update(gameTime);
                textEffectsLevelClear.Update(gameTime);
                // The let-down text starts animating only after the delay, matching DrawNextLevel.
                if (currentLetDownDelay <= 0)
                    textLetDown.Update(gameTime);

                popOutAlien.Update(gameTime);
                scoreComponent.Update(gameTime);
            }
            else
            {
                // DoNextLevel runs once nextLevelTime reaches 0 or below.
                DoNextLevel();
            }
        }

        protected    override    void    DoNextLevel()
        {
            // Like DoGameOver, it stops rumble, unbinds the render target, stops sounds and saves
            // the scores. It also sets the level type back to LevelNormal and resets players
            // before the next screen loads.
            Rumblers.StopAndRemoveAll();

            theGame.GraphicsDevice.SetRenderTarget(null);
            theGame.GameplayStateManager.CurrentLevelType = GameplayStateManager.EnumLevelType.LevelNormal;
            theGame.Players.ResetExplodingPlayers();
            theGame.Players.ResetPlayerPositions();

            SoundManager.StopAllSounds();

            theGame.GameplayStateManager.SaveAllNewBlasterBonusHighScores();

            LoadingScreen.Load(screenManager, false, ControllingPlayer, new NextLevelScreen());
        }

        /// <summary>
        /// Draws the stars first, then the state-specific scene in one sprite batch, then the
        /// Blaster time bar in a second batch. When the main render target is in use, it finally
        /// composes that target and the shockwave target to the back buffer.
        /// </summary>
        protected    override    void    DrawMain    (GameTime gameTime)
        {
            // Stars draw before the shared batch begins and without it, so they sit behind
            // everything else.
            twinklingStars.Draw(gameTime,null);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            switch (CurrentGameState)
            {
                
                case    GameState.PlayerHitStart:
                case GameState.PlayerHit:
                case GameState.PlayerHitEnd:
                    DrawPlayerHit(gameTime, spriteBatch);
                    break;
                case    GameState.GameOver:
                    DrawGameOver(gameTime, spriteBatch);
                    break;
                    
                case GameState.NextLevelStart:
                case GameState.NextLevel:
                    DrawNextLevel(gameTime, spriteBatch);
                    break;

                // The default case also covers InGame, GameOverStart and GameOverEnd.
                default:
                    DrawInGame(gameTime, spriteBatch);
                    break;
            }
                       

            spriteBatch.End();

            // The time bar gets its own batch with default settings after the main batch ends, so
            // it draws over the scene, and only while time remains.
            if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
            {
                if (currentTimeToLast > 0)
                {
                    spriteBatch.Begin();

                    spriteBatch.DrawString(fontProgress, strProgress, posProgressString, Color.White);

                    progressBar.Draw(spriteBatch);

                    spriteBatch.End();
                }
            }

            
            //-------------------------------
            //Shockwave - Draw Shockwave
            if ((screenManager.Game as Game1).UseMainGameRenderTarget)
            {

                (screenManager.Game as Game1).GraphicsDevice.SetRenderTarget(null);

                //-------------------------------
                //Shockwave - Shader
                if (ShaderBrighten.IsEnabled)
                {
                    // Each target is handed to the shader's two draw calls, the main one first and
                    // then the shockwave one.
                    ShaderBrighten.Draw(gameTime, spriteBatch, (screenManager.Game as Game1).MainRenderTarget); 
                    ShaderBrighten.DrawClient(gameTime, spriteBatch, (screenManager.Game as Game1).ShockwaveRenderTarget);
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    // The main target is drawn at the origin with no scaling.
                    spriteBatch.Draw((screenManager.Game as Game1).MainRenderTarget, Vector2.Zero, Color.White);

                    spriteBatch.End();

                    // Premultiplied blend (One, InverseSourceAlpha) gets a batch of its own. The
                    // shockwave layer is drawn over the main target with the client offset and
                    // scale.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

                    Texture2D texture = (screenManager.Game as Game1).ShockwaveRenderTarget;
                    spriteBatch.Draw(texture,
                        new Vector2(theGame.ClientLeftOffset, theGame.ClientTopOffset), null, Color.White, 0.0f,
                        Vector2.Zero, theGame.ClientScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
            }
            
        }

        protected override void DrawInGame(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // SpriteSortMode.Deferred draws in call order and ignores layer depth, so the
            // countdown digit, drawn first at half alpha, sits beneath everything below.
            if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
            {
                if (countDownVal >= 0)
                {
                    spriteBatch.DrawString(fontCountDown, countDownVal.ToString(), posCountDown, new Color(255, 255, 255, 128), 0, Vector2.Zero, scaleCountDownFont, SpriteEffects.None, SpriteConstants.countDownLayerDepth);
                }
            }
            particlesManager.Draw(gameTime, spriteBatch);
            

            smallExplosions.Draw(gameTime,spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
                trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);
            theGame.Players.Draw(gameTime, spriteBatch);
                playerBullets.Draw(gameTime,spriteBatch);

                floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
            // Join text is drawn only while a player can join, matching UpdateMain.
            if ( gamePlayScreen.CanPlayerJoin())
                textEffectsJoinGame.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Draws the scene behind the game over text, with the text drawn last so it sits on top.
        /// </summary>
        void DrawGameOver(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            // Player ships are hidden once all lives are lost.
            if (theGame.GameplayStateManager.IsAllLivesLost==false)
            {
                theGame.Players.Draw(gameTime, spriteBatch);
            }

            

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
            textEffectsGameOver.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Player ships are not drawn on the end screen. The let-down text appears only after its
        /// delay, and the main end message is drawn last, over everything.
        /// </summary>
        protected override void DrawNextLevel(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
            if (currentLetDownDelay <= 0)
                textLetDown.Draw(gameTime, spriteBatch);
            textEffectsLevelClear.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Used for all three hit states; it draws the players, but not the countdown digit or the
        /// join text.
        /// </summary>
        protected    override    void DrawPlayerHit(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);
            theGame.Players.Draw(gameTime, spriteBatch);

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);
            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
        }
    }

}
