/*
 * Runs a timed bonus level of invaders as a GameLevelManager subclass. LoadMyContent builds every
 * gameplay component against one client rectangle, and UpdateMain and DrawMain then dispatch on
 * CurrentGameState each frame. Once fewer than five invaders remain, a 20-second allowance drains;
 * when it is used up, a ten-second on-screen countdown starts and the music speeds up, and at zero
 * the remaining invaders are exploded. From PlayerHitStart the states run through PlayerHitEnd to
 * NextLevelStart, NextLevel and DoNextLevel. The countdown ends there too in a non-trial SkillShot
 * game, and otherwise goes through GameOverStart and GameOver to DoGameOver; both exits stop
 * rumble and sound, release the render target and load a NextLevelScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;

namespace IxsaNia
{
    /// <summary>
    /// Most components it drives (grid, bullets, explosions, trails, fonts, timers such as
    /// nextLevelTime and gameOverTime) are inherited fields, which this class only creates, updates
    /// and draws.
    /// </summary>
    class InvaderBonusLevelManager : GameLevelManager
    {
        /// <summary>
        /// Seconds left in the closing countdown. It stays at its starting 20 until the allowance
        /// in currentCountDownStart runs out, then jumps to timeToLastCloseToEnd (10) and counts
        /// down by frame time to zero.
        /// </summary>
        float currentTimeToLast = 20.0f;
    	/// <summary>
    	/// Seconds of allowance before the countdown starts. It drains only on frames where fewer
    	/// than five invaders remain, so a player who keeps five or more alive never starts the
    	/// countdown. A C# field initializer may use a const declared further down.
    	/// </summary>
    	float currentCountDownStart = startCountDownAfter;

        /// <summary>
        /// The zoom and rotate constants are passed unchanged to TextEffects for the level-over
        /// text and the "MESSED UP!" text. The text grows from 0.1 to full size over zoomTime, and
        /// the let-down text then grows to 1.125 over growZoomTime.
        /// </summary>
        const float zoomTime = 1.0f;
        const float startZoom = 0.1f;
        const float endZoom = 1.0f;
        const float growZoomTime = 0.25f;
        const float growEndZoom = 1.125f;
        const float rotateTime = 0.25f;
        const float rotateTimeTotal = 1.0f;
        /// <summary>
        /// Seconds after the let-down text is queued before it starts to update and draw, so it
        /// appears after the level-over text has begun.
        /// </summary>
        const float letDownDelay = 1.0f;
        /// <summary>
        /// Draw scale for the countdown digit. It is also used in UpdateInGame to scale the
        /// measured size before centring, so both values must stay equal.
        /// </summary>
        const float scaleCountDownFont = 6.0f;
        const float startCountDownAfter = 20.0f;
        /// <summary>
        /// Length in seconds of the visible countdown; every threshold in UpdateInGame's countdown
        /// ladder is measured from this value.
        /// </summary>
        const float timeToLastCloseToEnd = 10.0f;

        /// <summary>
        /// Ensures SetInvaderBonusMusicSpeedFast is called once, on the first countdown frame, and
        /// not on every frame after it.
        /// </summary>
        bool isMusicFast = false;

        SpriteFont font1;
        /// <summary>
        /// Counts down only inside UpdateNextLevel. It is set in the constructor and never reset
        /// here, so the delay runs once for each instance.
        /// </summary>
        float currentLetDownDelay;
        TextEffects textLetDown;
        SpriteFont fontCountDown;
        Vector2 posCountDown;
        /// <summary>
        /// Digit shown by DrawInGame. Together with prevCountDownVal it detects each whole-second
        /// tick; both start at 0, so no tick sound plays before the countdown begins.
        /// </summary>
        int countDownVal;
        int prevCountDownVal;
        /// <summary>
        /// Makes sure the trial check in UpdateMain runs its message at most once for this level.
        /// </summary>
        bool trialMessageShown;

        #region Ctor / Init / Etc...

        /// <summary>
        /// The let-down delay is primed here, not in LoadMyContent, so it is set before any update
        /// runs.
        /// </summary>
        public InvaderBonusLevelManager(Game game)
            : base(game)
        {
            currentLetDownDelay = letDownDelay;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        /// <summary>
        /// Overrides the base music choice so that the bonus-level track plays; LoadMyContent
        /// starts it first.
        /// </summary>
        protected override void StartGameplayMusic()
        {
            SoundManager.StartInvaderBonusMusic();
        }

        /// <summary>
        /// Builds the components in dependency order: clientRect before anything that takes it,
        /// explodingInvaders and smallExplosions before the grid that receives them, and
        /// playerLives before the grid reads its LifeLineY. Everything is in place before
        /// DoGameStart runs last.
        /// </summary>
        protected override void LoadMyContent()
        {
            StartGameplayMusic();

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            int offsetX = 0;
            int offsetY = 0;

            clientRect = GetClientRect(this.Game);

            scoreComponent = new GameProgressComponent(clientRect, Game, this);
            scoreComponent.LoadContent();

            floatingScores = new FloatingScores(clientRect, Game, this);
            floatingScores.LoadContent();
            floatingScores.HighlightedInvaderChain = 1;

            powerUpBalls = new PowerUpBalls(clientRect, Game, this);
            powerUpBalls.LoadContent();

            trails = new Trails(clientRect, Game, this);
            trails.LoadContent();

            invaderTrails = new Trails(clientRect, Game, this);
            invaderTrails.LoadContent();

            ufo = new UFO(clientRect, Game, this);
            ufo.LoadContent();

            particlesManager = new ParticlesManager(clientRect, Game, this);
            particlesManager.LoadContent();

            // The players object is given this manager before Reset, so the reset runs with this
            // level attached.
            theGame.Players.GameLevelManager = this;
            theGame.Players.Reset();

            explodingInvaders = new ExplodingInvaders(clientRect, Game);
            explodingInvaders.LoadContent();

            smallExplosions = new SmallExplosions(clientRect, Game, this);
            smallExplosions.LoadContent();

            // The lives display takes the remaining lives of all four player slots at construction
            // time, together with the player sprite dimensions from Players.
            playerLives = new PlayerLives(clientRect, Game,
                                            gameplayStateManager.GetNumLivesRemaining(0),
                                            gameplayStateManager.GetNumLivesRemaining(1),
                                            gameplayStateManager.GetNumLivesRemaining(2),
                                            gameplayStateManager.GetNumLivesRemaining(3),
                                            Players.PlayerWidth, Players.PlayerHeight, Players.PlayerColumns, Players.PlayerRows);


            powerupManager = new PowerUpDownManager(clientRect, Game, this);
            powerupManager.LoadContent();

            invadersGrid = new InvadersGrid(clientRect, Game, this, explodingInvaders, smallExplosions);
            invadersGrid.LoadContent(offsetX, offsetY + GameLevelManager.invadersTopScreenOffset);
            // The lowest position the invaders may reach is the lives line, so the grid is limited
            // by the playerLives layout created above.
            invadersGrid.MaxYPos = playerLives.LifeLineY;
            invadersGrid.HighlightNextInvader();

            diveBombers = new DiveBombers(clientRect, Game, this);
            diveBombers.LoadContent();

            playerBullets = new PlayerBullets(clientRect, Game, this);
            playerBullets.LoadContent();

            playerExplosion = new PlayerExplosion(clientRect, Game, this);
            playerExplosion.LoadContent();

            twinklingStars = new TwinklingStars(clientRect, Game, this);
            twinklingStars.LoadContent();

            textEffectsLevelClear = new TextEffects(Game);
            textEffectsGameOver = new TextEffects(Game);

            AddJoinGameText();

            font1 = Game.Content.Load<SpriteFont>("fonts/FontOrange54");
            // A negative spacing draws the glyphs of this font closer together. The player fonts
            // and the game-over font below get the same -4, and the countdown font gets a tighter
            // -8.
            font1.Spacing = -4.0f;

            popOutAlien = new PopOutAlien(clientRect, Game, this);
            popOutAlien.LoadContent();

            rumblers = new Rumblers();

            textLetDown = new TextEffects(theGame);

            // Index order gives each player slot its colour, from yellow for slot 0 to blue for
            // slot 3. AddBonusOverText indexes this array with LetDownPlayerIndex.
            playerFonts[0] = Game.Content.Load<SpriteFont>("fonts/FontYellow54");
            playerFonts[1] = Game.Content.Load<SpriteFont>("fonts/FontRed54");
            playerFonts[2] = Game.Content.Load<SpriteFont>("fonts/FontGreen54");
            playerFonts[3] = Game.Content.Load<SpriteFont>("fonts/FontBlue54");

            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                playerFonts[i].Spacing = -4.0f;
            }

            fontGameOver = Game.Content.Load<SpriteFont>("fonts/FontYellow64");
            fontGameOver.Spacing = -4.0f;

            // Every particle effect needs all three steps in order: load the asset, load its own
            // content, then Initialise, before Update or RenderEffect is called on it.
            invaderEffect = Game.Content.Load<ProjectMercury.ParticleEffect>(@"Emitters/InvaderStars");
            invaderEffect.LoadContent(Game.Content);
            invaderEffect.Initialise();

            specialPowerupEffect = Game.Content.Load<ProjectMercury.ParticleEffect>(@"Emitters/StarTrail");
            specialPowerupEffect.LoadContent(Game.Content);
            specialPowerupEffect.Initialise();

            // Only three invader effects are loaded, one per slot. DrawMain renders slots up to
            // Invaders.EnumInvaderType.Count, and UpdateMain updates up to the array length.
            arrInvaderEffects[0] = Game.Content.Load<ProjectMercury.ParticleEffect>(@"Emitters/Invader1Effect");
            arrInvaderEffects[0].LoadContent(Game.Content);
            arrInvaderEffects[0].Initialise();

            arrInvaderEffects[1] = Game.Content.Load<ProjectMercury.ParticleEffect>(@"Emitters/Invader2Effect");
            arrInvaderEffects[1].LoadContent(Game.Content);
            arrInvaderEffects[1].Initialise();

            arrInvaderEffects[2] = Game.Content.Load<ProjectMercury.ParticleEffect>(@"Emitters/Invader3Effect");
            arrInvaderEffects[2].LoadContent(Game.Content);
            arrInvaderEffects[2].Initialise();

            fontCountDown = Game.Content.Load<SpriteFont>("fonts/FontYellow64");
            fontCountDown.Spacing = -8.0f;

            // Forces a full garbage collection after all the content loads, just before gameplay
            // begins.
            System.GC.Collect();

            DoGameStart();
        }

        /// <summary>
        /// Per-frame entry point. It handles the one-time trial message, the join text and rumble,
        /// dispatches to the handler for the current state, and then updates the particle effects
        /// and shaders, which run whatever the state is.
        /// </summary>
        protected override void UpdateMain(GameTime gameTime)
        {
            // In trial mode the SkillShot trial message is shown once and the flag is then set.
            // Outside trial mode the flag is set at once, so neither branch runs again after the
            // first frame.
            if (!trialMessageShown && Guide.IsTrialMode)
            {
                if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot)
                {
                    TrialMessages.ShowSkillShotTrialMessage(ScreenManager, false);
                }
                trialMessageShown = true;
            }
            else if (!Guide.IsTrialMode)
            {
                trialMessageShown = true;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The join text only animates while a player can join, which matches the condition
            // DrawInGame checks before drawing it.
            if (gamePlayScreen.CanPlayerJoin())
            {
                textEffectsJoinGame.Update(gameTime);
            }

            rumblers.Update(gameTime);

            // GameOverStart and GameOver go to private handlers defined here; the other states use
            // this class's overrides. Any other state gets no state-specific update.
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

            // Particle effects advance even during hit, level-over and game-over states, so
            // explosions already emitted finish playing.
            invaderEffect.Update(dt);

            for (int i = 0; i < arrInvaderEffects.Length; i++)
            {
                arrInvaderEffects[i].Update(dt);
            }

            // Shader updates only matter when the game renders into its main render target, which
            // is the same condition DrawMain checks before drawing them.
            if (((Game1)Game).UseMainGameRenderTarget)
            {
                if (shaderBrighten.IsEnabled)
                {
                    shaderBrighten.Update(gameTime);
                }

                shaderInvader.Update(gameTime);
            }
        }

        /// <summary>
        /// Queues the centred level-over headline and, in a multiplayer SkillShot game, a second
        /// line naming the player who caused the end.
        /// </summary>
        private void AddBonusOverText()
        {
            string text;
            // "Cleared" means no invaders remain without the grid reporting that all were
            // exploded. The countdown path explodes the rest, so that path shows "BONUS LEVEL
            // OVER" instead.
            if (!InvadersGrid.AllInvadersExploded && InvadersGrid.NumInvadersRemaining == 0)
            {
                if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot)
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

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 vecSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 vecTextSize = font1.MeasureString(text);
            // Centres the text on the viewport. For example, a 1280x720 viewport and a 600x60
            // measurement give (340, 330).
            Vector2 textPos = (vecSize - vecTextSize) / 2.0f;

            textEffectsLevelClear.AddZoomRotate(font1, text, textPos, 0.0f, zoomTime, startZoom, endZoom, rotateTime, rotateTimeTotal, true, false, false);

            if (theGame.Players.GetNumActivePlayers() > 1 && theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot)
            {
                // -1 marks that no player is to blame, and then no second line is added.
                int index = LetDownPlayerIndex;
                if (index != -1)
                {
                    string textPlayer = theGame.Players.GetPlayerNameForIndex(index);
                    textPlayer += " MESSED UP!";

                    // The player's own font sets both the colour and the measured size. index must
                    // be below GameConstants.MaxPlayers for playerFonts.
                    vecTextSize = playerFonts[index].MeasureString(textPlayer);
                    textPos = (vecSize - vecTextSize) / 2.0f;

                    textPos.Y += 60;

                    textLetDown.AddZoomRotateGrowShrink(playerFonts[index], textPlayer, textPos, 0.0f, zoomTime, startZoom, endZoom, rotateTime, rotateTimeTotal, true, growZoomTime, growEndZoom, false, false, true);
                }
            }
        }

        /// <summary>
        /// Runs the base transition first, then fixes the level-over pause at 5 seconds (any value
        /// the base assigns is replaced) and queues the level-over text.
        /// </summary>
        protected override void UpdateNextLevelStart(GameTime gameTime)
        {
            base.UpdateNextLevelStart(gameTime);

            nextLevelTime = 5.0f;

            AddBonusOverText();
        }

        /// <summary>
        /// Runs the allowance and countdown timers, plays a tick and re-centres the digit when it
        /// changes, and then updates every gameplay component.
        /// </summary>
        protected override void UpdateInGame(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The currentTimeToLast > 10 check stops the allowance from draining once the
            // countdown is running. When the allowance reaches zero, the countdown is armed at 10
            // seconds with the digit at 10.
            if (InvadersGrid.NumInvadersRemaining < 5 && currentTimeToLast > timeToLastCloseToEnd)
            {
				currentCountDownStart -= dt;
                if (currentCountDownStart <= 0.0f)
                {
                    currentTimeToLast = timeToLastCloseToEnd; //set counter to 10 secs
                    countDownVal = 10;
                }
            }

            // This block runs only after the allowance has expired, because currentTimeToLast
            // drops from 20 straight to 10.
            if (currentTimeToLast <= timeToLastCloseToEnd)
            {
                if (!isMusicFast)
                {
                    theGame.SoundManager.SetInvaderBonusMusicSpeedFast();
                    isMusicFast = true;
                }

                // Timeout ends the level: the remaining invaders are exploded and the music
                // returns to normal. A non-trial SkillShot game goes on to the level-over
                // sequence, and any other game goes to game over. The return skips the component
                // updates for this frame.
                if (currentTimeToLast <= 0.0f)
                {
                    InvadersGrid.ExplodeRemainingInvaders();

                    theGame.SoundManager.SetInvaderBonusMusicSpeedNormal();
                    
                    if ((theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot) &&
                        !Guide.IsTrialMode)
                    {
                        CurrentGameState = GameState.NextLevelStart;
                        return;
                    }
                    else
                    {
                        CurrentGameState = GameState.GameOverStart;
                        return;
                    }
                }

                // Maps the seconds left to the digit shown, rounding up: 9.5 gives 10, 7.3 gives 8
                // and exactly 9.0 gives 9. The timer is decremented after the mapping, so the
                // digit reflects the time left at the start of the frame.
                if (currentTimeToLast > (timeToLastCloseToEnd - 1.0f))
                {
                    countDownVal = 10;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 2.0f))
                {
                    countDownVal = 9;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 3.0f))
                {
                    countDownVal = 8;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 4.0f))
                {
                    countDownVal = 7;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 5.0f))
                {
                    countDownVal = 6;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 6.0f))
                {
                    countDownVal = 5;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 7.0f))
                {
                    countDownVal = 4;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 8.0f))
                {
                    countDownVal = 3;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 9.0f))
                {
                    countDownVal = 2;
                }
                else if (currentTimeToLast > (timeToLastCloseToEnd - 10.0f))
                {
                    countDownVal = 1;
                }
                else
                {
                    countDownVal = 0;
                }

                currentTimeToLast -= dt;
            }

            // On each change of digit this plays the tick and re-centres the text. The measured
            // size is multiplied by scaleCountDownFont because the text is drawn at that scale.
            // For example, a 40x60 glyph becomes 240x360, which is centred at (520, 180) in a
            // 1280x720 viewport.
            if (countDownVal != prevCountDownVal)
            {
                theGame.SoundManager.PlayCountDownSound();

                prevCountDownVal = countDownVal;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 vecSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 vecTextSize = fontCountDown.MeasureString(countDownVal.ToString());

                vecTextSize *= scaleCountDownFont;
                posCountDown = (vecSize - vecTextSize) / 2.0f;
            }

            this.SoundManager.Update(gameTime);
            // The grid update receives the players and their bullets, so it has what it needs for
            // invader and bullet interactions.
            invadersGrid.Update(gameTime, theGame.Players, playerBullets);
            explodingInvaders.Update(gameTime);
            floatingScores.Update(gameTime);

            theGame.Players.Update(gameTime);

            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            playerLives.Update(gameTime);
            twinklingStars.Update(gameTime);
            particlesManager.Update(gameTime);
            powerUpBalls.Update(gameTime);
            ufo.Update(gameTime);
            powerupManager.Update(gameTime);
            trails.Update(gameTime);
            invaderTrails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);
        }

        /// <summary>
        /// There is no setup for a hit here; the state moves straight on to PlayerHit on the next
        /// frame.
        /// </summary>
        protected override void UpdatePlayerHitStart(GameTime gameTime)
        {
            CurrentGameState = GameState.PlayerHit;
        }

        /// <summary>
        /// The invader grid, the players and the stars are not updated here, so they stay frozen
        /// while the effects play out. The hit timer counts down in seconds of game time.
        /// </summary>
        protected override void UpdatePlayerHit(GameTime gameTime)
        {
            explodingInvaders.Update(gameTime);
            floatingScores.Update(gameTime);

            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            particlesManager.Update(gameTime);
            powerUpBalls.Update(gameTime);
            ufo.Update(gameTime);
            powerupManager.Update(gameTime);
            trails.Update(gameTime);
            invaderTrails.Update(gameTime);
            popOutAlien.Update(gameTime);

            scoreComponent.Update(gameTime);

            currentPlayerHitTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (currentPlayerHitTime < 0)
            {
                CurrentGameState = GameState.PlayerHitEnd;
            }
        }

        /// <summary>
        /// Waits until every player bullet and explosion sprite has finished, then resets the
        /// player positions. In this level a hit ends the level by going to NextLevelStart, not by
        /// resuming play.
        /// </summary>
        protected override void UpdatePlayerHitEnd(GameTime gameTime)
        {
            explodingInvaders.Update(gameTime);
            floatingScores.Update(gameTime);

            playerBullets.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            twinklingStars.Update(gameTime);
            particlesManager.Update(gameTime);
            powerUpBalls.Update(gameTime);
            ufo.Update(gameTime);
            powerupManager.Update(gameTime);
            trails.Update(gameTime);
            invaderTrails.Update(gameTime);
            popOutAlien.Update(gameTime);

            scoreComponent.Update(gameTime);

            if (playerBullets.NumActiveBullets > 0)
            {
                return;
            }

            if (playerExplosion.NumActiveSprites > 0)
            {
                return;
            }

            theGame.Players.ResetPlayerPositions();

            CurrentGameState = GameState.NextLevelStart;
        }

        /// <summary>
        /// For nextLevelTime seconds (5, set in UpdateNextLevelStart) the effects and the
        /// level-over text keep animating, and then DoNextLevel loads the next screen. The let-down
        /// text only starts to animate once its delay reaches zero.
        /// </summary>
        protected override void UpdateNextLevel(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            nextLevelTime -= dt;

            if (nextLevelTime > 0)
            {
                if (currentLetDownDelay > 0.0f)
                {
                    currentLetDownDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                playerExplosion.Update(gameTime);
                explodingInvaders.Update(gameTime);
                this.SoundManager.Update(gameTime);
                floatingScores.Update(gameTime);

                playerBullets.Update(gameTime);
                smallExplosions.Update(gameTime);
                twinklingStars.Update(gameTime);
                particlesManager.Update(gameTime);
                powerUpBalls.Update(gameTime);
                ufo.Update(gameTime);
                powerupManager.Update(gameTime);
                trails.Update(gameTime);
                invaderTrails.Update(gameTime);

                textEffectsLevelClear.Update(gameTime);

                if (currentLetDownDelay <= 0.0f)
                {
                    textLetDown.Update(gameTime);
                }

                popOutAlien.Update(gameTime);

                scoreComponent.Update(gameTime);
            }
            else
            {
                DoNextLevel();
            }
        }

        /// <summary>
        /// One-shot setup: resets the music speed, starts the game-over timer, stops the invaders,
        /// queues the game-over text and moves to GameOver, so it runs for exactly one frame.
        /// </summary>
        private void UpdateGameOverStart(GameTime gameTime)
        {
            theGame.SoundManager.SetInvaderBonusMusicSpeedNormal();
          
            gameOverTime = gameOverDelay;
            invadersGrid.StopInvadersMoving();

            AddGameOverText();

            CurrentGameState = GameState.GameOver;
        }

        private void UpdateGameOver(GameTime gameTime)
        {
            // Decremented once per update call, so gameOverDelay is counted in frames, not
            // seconds. The GameOver branch of DrawMain draws the game-over text while this timer
            // runs.
            gameOverTime--;

            if (gameOverTime > 0)
            {
                this.SoundManager.Update(gameTime);
                powerupManager.Update(gameTime);
                powerUpBalls.Update(gameTime);
                floatingScores.Update(gameTime);
                playerBullets.Update(gameTime);
                invadersGrid.Update(gameTime, theGame.Players, playerBullets);
                explodingInvaders.Update(gameTime);
                playerExplosion.Update(gameTime);
                smallExplosions.Update(gameTime);
                twinklingStars.Update(gameTime);
                ufo.Update(gameTime);
                particlesManager.Update(gameTime);

                trails.Update(gameTime);
                invaderTrails.Update(gameTime);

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
        /// Leaves the bonus level for a normal one. It stops rumble, goes back to drawing to the
        /// back buffer, sets the next level type to normal, stops the sounds and resets the players
        /// before the loading screen takes over.
        /// </summary>
        protected override void DoNextLevel()
        {
            rumblers.StopAndRemoveAll();

            theGame.GraphicsDevice.SetRenderTarget(null);

            theGame.GameplayStateManager.CurrentLevelType = GameplayStateManager.EnumLevelType.LevelNormal;

            SoundManager.StopAllSounds();
           
            theGame.Players.ResetExplodingPlayers();
            theGame.Players.ResetPlayerPositions();

            LoadingScreen.Load(screenManager, false, ControllingPlayer, new NextLevelScreen());
        }

        /// <summary>
        /// GameOverEnd is set first, so UpdateMain's switch no longer dispatches this state. After
        /// freeing resources, it flags the game as over and saves the SkillShot bonus high scores
        /// before loading the next screen.
        /// </summary>
        protected override void DoGameOver()
        {
            rumblers.StopAndRemoveAll();

            CurrentGameState = GameState.GameOverEnd;

            theGame.GraphicsDevice.SetRenderTarget(null);

            FreeResources();
            SoundManager.StopAllSounds();
            
            theGame.IsGameOver = true;
            theGame.GameplayStateManager.SaveAllNewSkillShotBonusHighScores();

            LoadingScreen.Load(screenManager, false, ControllingPlayer, new NextLevelScreen());
        }

        /// <summary>
        /// Draws in layers: stars, then power-ups, then the invader particle effects, then one
        /// sprite batch for the current state. When the main render target is used, it finishes
        /// with the shader passes and composites the result onto the back buffer.
        /// </summary>
        protected override void DrawMain(GameTime gameTime)
        {
            twinklingStars.Draw(gameTime, null);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            powerupManager.Draw(gameTime, spriteBatch);

            spriteBatch.End();

            for (int i = 0; i < (int)Invaders.EnumInvaderType.Count; i++)
            {
                MercuryRenderer.RenderEffect(arrInvaderEffects[i]);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // GameOverStart and GameOverEnd have no case of their own, so they use the in-game
            // drawing.
            switch (CurrentGameState)
            {
                case GameState.PlayerHitStart:
                case GameState.PlayerHit:
                case GameState.PlayerHitEnd:
                    DrawPlayerHit(gameTime, spriteBatch);
                    break;
                case GameState.GameOver:
                    DrawGameOver(gameTime, spriteBatch);
                    break;
                case GameState.NextLevelStart:
                case GameState.NextLevel:
                    DrawNextLevel(gameTime, spriteBatch);
                    break;
                default:
                    DrawInGame(gameTime, spriteBatch);
                    break;
            }

            spriteBatch.End();

            // The invader shader is drawn into the shockwave target only during play or after
            // every invader has exploded. Setting the render target to null afterwards switches
            // output to the back buffer for the final composite.
            if (((Game1)this.Game).UseMainGameRenderTarget)
            {
                if ((CurrentGameState == GameState.InGame) || InvadersGrid.AllInvadersExploded)
                {
                    ShaderInvader.Draw(gameTime, spriteBatch, ((Game1)this.ScreenManager.Game).ShockwaveRenderTarget);
                }

                MercuryRenderer.RenderEffect(invaderEffect);

                this.Game.GraphicsDevice.SetRenderTarget(null);

                if (ShaderBrighten.IsEnabled)
                {
                    ShaderBrighten.Draw(gameTime, spriteBatch, ((Game1)this.ScreenManager.Game).MainRenderTarget);
                    ShaderBrighten.DrawClient(gameTime, spriteBatch, ((Game1)this.ScreenManager.Game).ShockwaveRenderTarget);
                }
                else
                {
                    // Without the brighten shader, the main target is copied at the origin. The
                    // shockwave target is then alpha-blended over it at the client offset and
                    // scale.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    spriteBatch.Draw(((Game1)this.ScreenManager.Game).MainRenderTarget, Vector2.Zero, Color.White);

                    spriteBatch.End();

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

                    Texture2D texture = ((Game1)this.ScreenManager.Game).ShockwaveRenderTarget;
                    spriteBatch.Draw(texture, new Vector2(theGame.ClientLeftOffset, theGame.ClientTopOffset), null, Color.White, 0f, Vector2.Zero, theGame.ClientScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
            }
        }

        protected override void DrawInGame(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The digit appears only once the countdown has started. It is drawn at half alpha
            // (128 of 255) and first in the batch, so with Deferred sorting the 0.903 layer depth
            // has no effect and later sprites cover it.
            if (countDownVal <= 10 && countDownVal >= 0 && currentTimeToLast <= timeToLastCloseToEnd)
            {
                Color c = new Color((byte)255, (byte)255, (byte)255, (byte)128);
                spriteBatch.DrawString(fontCountDown, countDownVal.ToString(), posCountDown, c, 0.0f, Vector2.Zero, scaleCountDownFont, SpriteEffects.None, 0.903f);
            }

            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);

            ufo.Draw(gameTime, spriteBatch);

            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            theGame.Players.Draw(gameTime, spriteBatch);

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);

            popOutAlien.Draw(gameTime, spriteBatch);

            if (gamePlayScreen.CanPlayerJoin())
            {
                textEffectsJoinGame.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// Matches the in-game layering but leaves out the players and the join text. It adds the
        /// level-over text and, once its delay has run, the let-down line.
        /// </summary>
        protected override void DrawNextLevel(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);

            ufo.Draw(gameTime, spriteBatch);

            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);

            popOutAlien.Draw(gameTime, spriteBatch);

            textEffectsLevelClear.Draw(gameTime, spriteBatch);

            if (currentLetDownDelay <= 0.0f)
            {
                textLetDown.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// The same layering as in-game, without the countdown digit and the join text.
        /// </summary>
        protected override void DrawPlayerHit(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);

            ufo.Draw(gameTime, spriteBatch);

            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            theGame.Players.Draw(gameTime, spriteBatch);

            playerBullets.Draw(gameTime, spriteBatch);

            floatingScores.Draw(gameTime, spriteBatch);

            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);

            popOutAlien.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// The players are hidden once all lives are lost; the game-over text is drawn last, on top
        /// of everything else.
        /// </summary>
        private void DrawGameOver(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);

            ufo.Draw(gameTime, spriteBatch);

            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            powerUpBalls.Draw(gameTime, spriteBatch);

            if (!theGame.GameplayStateManager.IsAllLivesLost)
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
    }
}
