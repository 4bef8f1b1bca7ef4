/*
 * Runs a single level of an invaders-style shooter. It builds its playfield components, advances
 * them each frame through a small state machine held in CurrentGameState, and draws them in
 * layers, optionally through render targets and shaders. The constructor registers the manager on
 * Game1 and picks the level number. Initialize then goes through LoadContent and LoadMyContent,
 * which create every component and finish in DoGameStart. After a short start delay, Update hands
 * each frame to UpdateMain, which switches on the state. The NextLevel and GameOver countdowns end
 * in DoNextLevel or DoGameOver, and both of these load the next screen through the ScreenManager.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using ProjectMercury;
using ProjectMercury.Renderers;


#endregion

namespace IxsaNia
{
    /// <summary>
    /// Nearly every component field stays null until LoadMyContent runs. Initialize must therefore
    /// come before the first Update or Draw, and the GameplayStateManager and gamePlayScreen
    /// members must be assigned before that.
    /// </summary>
    public class GameLevelManager 
    {
        #region Fields
        /// <summary>
        /// UpdateMain only has branches for InGame, the three PlayerHit states, GameOverStart,
        /// GameOver, NextLevelStart and NextLevel. In Start, GameOverEnd and NextLevelEnd only the
        /// join text, rumblers, particle effects and brighten shader advance. DrawMain uses
        /// DrawInGame for any state it does not list.
        /// </summary>
        public enum GameState
        {
            Start,
            InGame,
            GameOverStart,
            GameOver,
            GameOverEnd,
            NextLevelStart,
            NextLevel,
            NextLevelEnd,
            PlayerHitStart,
            PlayerHit,
            PlayerHitEnd,
        }
        /// <summary>
        /// Seconds left in the PlayerHit state; UpdatePlayerHit subtracts frame time and moves to
        /// PlayerHitEnd once the value drops below zero. At its initial -1, entering PlayerHit
        /// would end it on the first frame unless the value is raised first.
        /// </summary>
        protected float currentPlayerHitTime = -1f;
        protected float playerHitTime = 1f;
        /// <summary>
        /// Seconds that Update waits before UpdateMain first runs; at 1/60 s per frame that is
        /// roughly 18 frames.
        /// </summary>
        const float  initialUpdateDelay = 0.3f;
        protected float currentUpdateDelay = initialUpdateDelay;
        /// <summary>
        /// Starts false and is only ever set to true, so the start delay happens once per manager
        /// instance.
        /// </summary>
        bool isUpdateDelayOver;
        /// <summary>
        /// Read by UpdateMain and DrawInGame to decide whether the join prompt is animated and
        /// shown, so it must be set before the first UpdateMain.
        /// </summary>
        public GameStateManagement.GameplayScreen gamePlayScreen;
        protected Vector2 playerExplosionOffset = new Vector2(8, -8);
		protected SpriteFont[] playerFonts = new SpriteFont[GameConstants.MaxPlayers];
        /// <summary>
        /// These seven values go positionally to AddZoomRotate in AddLevelClearText.
        /// </summary>
        const float zoomTime = 2.0f;
        const float startZoom = 0.1f;
        const float endZoom = 1.0f;
        const float growZoomTime = 0.25f;
        const float growEndZoom = 1.125f;
        const float rotateTime = 0.5f;
        const float rotateTimeTotal = 2f;

        /// <summary>
        /// Game Over counterparts, passed in order to AddZoomRotateGrowShrink in AddGameOverText.
        /// </summary>
        const float zoomTimeGameOver = 2.0f;
        const float rotateTimeGameOver = 0.5f;
        const float rotateTimeTotalGameOver = 2f;
        const float startZoomGameOver = 40f;
        const float endZoomGameOver = 1f;
        const float growZoomTimeGameOver = 0.25f;
        const float growEndZoomGameOver = 1.125f;
        protected Rumblers rumblers;

        protected PopOutAlien popOutAlien;
        /// <summary>
        /// The constructor resets this to -1; other code reads and writes it through
        /// LetDownPlayerIndex.
        /// </summary>
        protected int letDownPlayerIndex = -1;

        int invadersRightScreenOffset = 10;
        /// <summary>
        /// Static, so every instance shares these values and a change made through one affects all.
        /// </summary>
        protected static int invadersLeftScreenOffset = 10;
        /// <summary>
        /// LoadMyContent adds this to a top of 0, so the invaders grid is loaded at y = 90.
        /// </summary>
        public static int invadersTopScreenOffset = 90;

        /// <summary>
        /// Passed unchanged to the Bases constructor in LoadMyContent.
        /// </summary>
        int baseWidth = 130;
        int baseHeight = 86;
        int baseColumns = 1;
        int baseRows = 1;

        protected TextEffects textEffectsLevelClear;
        protected TextEffects textEffectsGameOver;
        protected TextEffects textEffectsJoinGame;

        SpriteFont fontLevelClear = null;
        protected SpriteFont fontGameOver = null;
        protected SpriteFont fontJoinGame = null;

        protected Game1 theGame;
        protected ParticleEffect invaderEffect = null;
        protected ParticleEffect specialPowerupEffect = null;
        protected GameStateManagement.ScreenManager screenManager;
        /// <summary>
        /// Passed to LoadingScreen.Load in DoGameOver and DoNextLevel.
        /// </summary>
        private PlayerIndex? controllingPlayer;
        protected SpriteBatch spriteBatch;
        protected Rectangle clientRect;
        protected InvadersGrid invadersGrid;
        protected InvaderBullets invaderBullets;
        protected ExplodingInvaders explodingInvaders;
        protected PlayerExplosion playerExplosion;
        protected PlayerLives playerLives;
        protected PlayerBullets playerBullets;
        protected SideBullets sideBullets;
        Bases bases;
        BaseChippings baseChippings;
        protected UFO ufo;
        protected ParticlesManager particlesManager;
        protected SmallExplosions smallExplosions;
        protected TwinklingStars twinklingStars;
        public GameProgressComponent scoreComponent;
        protected FloatingScores floatingScores;
        protected PowerUpBalls powerUpBalls;
        protected PowerUpDownManager powerupManager;
        protected Trails trails;
        protected Trails invaderTrails;
        /// <summary>
        /// Distinct from theGame.GameplayStateManager, which most members use. LoadMyContent reads
        /// this field for the lives counts, so it has to be assigned through the property before
        /// Initialize.
        /// </summary>
        protected GameplayStateManager gameplayStateManager;
        protected DiveBombers diveBombers;
                
         private ShaderShockwave shaderShockwave;
         protected ShaderBrighten shaderBrighten;
         protected ShaderInvader shaderInvader;

         /// <summary>
         /// Defaults to Start, the first enum member, until DoGameStart runs.
         /// </summary>
         private GameState currentGameState;

        /// <summary>
        /// In seconds; UpdateNextLevelStart copies it into nextLevelTime, and UpdateNextLevel
        /// counts it down by elapsed time.
        /// </summary>
        protected const float nextLevelDelay = 3.0f;
        protected float nextLevelTime;
        protected const int numInvaderParticleEffects = 3;

        /// <summary>
        /// Counted in update calls rather than seconds, since UpdateGameOver subtracts one per
        /// call. At 60 updates per second, 360 calls last about 6 seconds, and the duration scales
        /// with the update rate.
        /// </summary>
        protected const int gameOverDelay = 360;
        protected int gameOverTime;

        /// <summary>
        /// The Update and Draw loops index up to numInvaderParticleEffects, so every slot must hold
        /// a loaded, initialised effect; LoadMyContent fills slots 0 to 2.
        /// </summary>
        public ParticleEffect[] arrInvaderEffects = new ParticleEffect[numInvaderParticleEffects];
        #endregion

        #region Properties
   
        public Game1 Game
        {
            get
            {
                return theGame;
            }
        }

        public Rumblers Rumblers
        {
            get
            {
                return rumblers;
            }
        }

        public PopOutAlien PopOutAlien
        {
            get
            {
                return popOutAlien;
            }
        }

        public int LetDownPlayerIndex
        {
            get
            {
                return letDownPlayerIndex;
            }
            set
            {
                letDownPlayerIndex = value;
            }
        }

        public ProjectMercury.Renderers.Renderer MercuryRenderer
        {
            get
            {
                return theGame.MercuryRenderer;
            }
        }

        public ParticleEffect InvaderEffect
        {
            get
            {
                return invaderEffect;
            }
        }

        public ParticleEffect SpecialPowerupEffect
        {
            get
            {
                return specialPowerupEffect;
            }
        }

        /// <summary>
        /// True for any level type other than LevelNormal, including LevelBonusUFO.
        /// </summary>
        public bool IsBonusLevel
        {
            get
            {
                return 
                    theGame.GameplayStateManager.CurrentLevelType != 
                    GameplayStateManager.EnumLevelType.LevelNormal;
            }
        }

     

        /// <summary>
        /// Gets the controlling player.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        public GameStateManagement.ScreenManager ScreenManager
        {
            get
            {
                return screenManager;
            }

            set
            {
                screenManager = value;
            }
        }

        public InvadersGrid InvadersGrid
        {
            get
            {
                return invadersGrid;
            }
        }

        public InvaderBullets InvaderBullets
        {
            get
            {
                return invaderBullets;
            }
        }

        public ExplodingInvaders ExplodingInvaders
        {
            get
            {
                return explodingInvaders;
            }
        }

        public Players Players
        {
            get
            {
                return theGame.Players;
            }
        }

        public PlayerExplosion PlayerExplosion
        {
            get
            {
                return playerExplosion;
            }
        }

        public PlayerLives PlayerLives
        {
            get
            {
                return playerLives;
            }
        }

        public PlayerBullets PlayerBullets
        {
            get
            {
                return playerBullets;
            }
        }

        public SideBullets SideBullets
        {
            get
            {
                return sideBullets;
            }
        }

        public BaseChippings BaseChippings
        {
            get
            {
                return baseChippings;
            }
        }

        public Bases Bases
        {
            get
            {
                return bases;
            }
        }

        public UFO UFO
        {
            get
            {
                return ufo;
            }
        }

        public ParticlesManager ParticlesManager
        {
            get
            {
                return particlesManager;
            }
        }

        public SmallExplosions SmallExplosions
        {
            get
            {
                return smallExplosions;
            }
        }

        public TwinklingStars TwinklingStars
        {
            get
            {
                return twinklingStars;
            }
        }

        public FloatingScores FloatingScores
        {
            get { return floatingScores; }
        }

        public PowerUpBalls PowerUpBalls
        {
            get
            {
                return powerUpBalls;
            }
        }

        public PowerUpDownManager PowerupManager
        {
            get
            {
                return powerupManager;
            }
        }

        public Trails Trails
        {
            get
            {
                return trails;
            }
        }

        public Trails InvaderTrails
        {
            get
            {
                return invaderTrails;
            }
        }

        public GameplayStateManager GameplayStateManager
        {
            get
            {
                return gameplayStateManager;
            }
            set
            {
                gameplayStateManager = value;
            }
        }

        public DiveBombers DiveBombers
        {
            get
            {
                return diveBombers;
            }
        }

        public ShaderShockwave ShaderShockwave
        {
            get
            {
                return shaderShockwave;
            }

            set
            {
                shaderShockwave = value;
            }
        }

        public ShaderBrighten ShaderBrighten
        {
            get
            {
                return shaderBrighten;
            }

            set
            {
                shaderBrighten = value;
            }
        }

         public ShaderInvader ShaderInvader
        {
            get
            {
                return shaderInvader;
            }

            set
            {
                shaderInvader = value;
            }
        }

        public GameState CurrentGameState
        {
            get { return currentGameState; }
            set { currentGameState = value; }
        }

        protected SoundManager SoundManager
        {
            get
            {
                return Game.SoundManager;
            }
        }


        #endregion

        #region Initialization

        /// <summary>
        /// The cast means the Game passed in must be a Game1, or an InvalidCastException is thrown.
        /// The manager registers itself on the game before resetting the players, which lets player
        /// code reach it from the start.
        /// </summary>
        public GameLevelManager(Game game)
        {
            theGame = (Game1)game;
            theGame.GameLevelManager = this;

            theGame.Players.ResetExplodingPlayers();
            theGame.Players.ResetPlayerPositions();

            // A Normal game only takes NextLevel as the level number when the next level is a
            // normal one, so a bonus level keeps the current number. Blaster and SkillShot always
            // take it, and any other game type leaves Level unchanged.
            switch (theGame.GameplayStateManager.CurrentGameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    if (theGame.GameplayStateManager.NextLevelType == GameplayStateManager.EnumLevelType.LevelNormal)
                    {
                        theGame.GameplayStateManager.Level = theGame.GameplayStateManager.NextLevel;
                    }
                    break;
                case GameplayStateManager.EnumGameType.Blaster:
                case GameplayStateManager.EnumGameType.SkillShot:
                    theGame.GameplayStateManager.Level = theGame.GameplayStateManager.NextLevel;
                    break;
            }

            letDownPlayerIndex = -1;
            
            // Only an empty effect is created here; the effects that actually render are loaded
            // from content in LoadMyContent.
            invaderEffect = new ParticleEffect();
        }

        public virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void StartGameplayMusic()
        {
            SoundManager.StartGameplayMusic();
        }

        /// <summary>
        /// Ignores its argument and always returns a fixed 1280 by 720 area. Every component is
        /// laid out in this space, and DrawMain scales the shockwave layer from it by ClientScale.
        /// </summary>
        public static Rectangle GetClientRect(Game theGame)
        {
            return new Rectangle(0, 0, 1280, 720);
        }

        protected virtual void AddJoinGameText()
        {
            // Spacing is changed before MeasureString, so the measured width matches the tighter
            // spacing used for drawing. ContentManager caches loaded assets by name, so the change
            // also applies to any other user of the same font asset.
            fontJoinGame = Game.Content.Load<SpriteFont>("fonts/FontYellow24");
            fontJoinGame.Spacing = -10f;

            textEffectsJoinGame = new TextEffects(Game);

            Vector2 caption = fontJoinGame.MeasureString("START TO JOIN");

            Vector2 pos;

            // On a UFO bonus level the prompt is right-aligned 4 pixels from the edge; otherwise
            // it is centred. With a caption 300 wide, the centred x is (1280 - 300) / 2 = 490.
            // Both positions sit 5 pixels above the life line, so playerLives must already exist.
            if (theGame.GameplayStateManager.CurrentLevelType == 
                GameplayStateManager.EnumLevelType.LevelBonusUFO)
            {
                pos = new Vector2(clientRect.Right - caption.X - 4,
                    playerLives.LifeLineY - 5);
            }
            else
            {
                pos = new Vector2(
                    (clientRect.Width - caption.X) / 2,
                    playerLives.LifeLineY - 5);
            }

            textEffectsJoinGame.AddGrowShrink(fontJoinGame, "START TO JOIN", pos, 0.0f,
                0.2f, 1.022f, true);
        }

        /// <summary>
        /// Creation order matters here. clientRect comes first because every component takes it.
        /// Players must get this manager before Reset. explodingInvaders and smallExplosions are
        /// passed into InvadersGrid and must come before it. playerLives must exist before the grid
        /// limit, the invader bullet area and the join text are set.
        /// </summary>
        protected virtual void LoadMyContent()
        {
            StartGameplayMusic();

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

	        int left;
	        int top;

            clientRect = GetClientRect(Game);
            left = 0;

            top = 0;

            scoreComponent = new GameProgressComponent(clientRect, Game, this);
            scoreComponent.LoadContent();

           floatingScores = new FloatingScores(clientRect, Game, this);
           floatingScores.LoadContent();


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

            // Players is owned by Game1 and kept between levels, so it is linked to this manager
            // and reset here rather than recreated.
            theGame.Players.GameLevelManager = this;
            theGame.Players.Reset();

            explodingInvaders = new ExplodingInvaders(clientRect, Game);
            explodingInvaders.LoadContent();

            smallExplosions = new SmallExplosions(clientRect, Game, this);
            smallExplosions.LoadContent();


            // Lives for player indices One to Four are read from this manager's
            // gameplayStateManager field, not from Game1's.
            playerLives = new PlayerLives(clientRect, 
                Game,
                gameplayStateManager.GetNumLivesRemaining((int)PlayerIndex.One),
                gameplayStateManager.GetNumLivesRemaining((int)PlayerIndex.Two),
                gameplayStateManager.GetNumLivesRemaining((int)PlayerIndex.Three),
                gameplayStateManager.GetNumLivesRemaining((int)PlayerIndex.Four),
                Players.PlayerWidth,
                Players.PlayerHeight,
                Players.PlayerColumns,
                Players.PlayerRows);
            
            powerupManager = new PowerUpDownManager(clientRect, Game, this);
            powerupManager.LoadContent();
            

            invadersGrid = new InvadersGrid(clientRect, Game, this, 
                explodingInvaders, smallExplosions);
            invadersGrid.LoadContent(left, top + invadersTopScreenOffset );
            // Limits how far down the invaders can go to the players' life line.
            invadersGrid.MaxYPos = playerLives.LifeLineY ;

            diveBombers = new DiveBombers(clientRect, Game, this);
            diveBombers.LoadContent();

            playerBullets = new PlayerBullets(clientRect, Game, this);
            playerBullets.LoadContent();

            sideBullets = new SideBullets(clientRect, Game, this);
            sideBullets.LoadContent();

            
            // The height works out to LifeLineY + 1. With LifeLineY = 680, the area covers rows 0
            // to 680, so invader bullets are confined to the space above the life line.
            Rectangle bulletsRect = new Rectangle(clientRect.X,
                clientRect.Y, clientRect.Width,
                clientRect.Height - (clientRect.Height - playerLives.LifeLineY - 1));

            invaderBullets = new InvaderBullets(bulletsRect, Game, this);
            invaderBullets.LoadContent();

            playerExplosion = new PlayerExplosion(clientRect, Game, this);
            playerExplosion.LoadContent();

            twinklingStars = new TwinklingStars(clientRect, Game, this);
            twinklingStars.LoadContent();

            bases = new Bases(clientRect, Game, baseWidth, baseHeight, baseColumns, baseRows, this);
            bases.LoadContent();

            baseChippings = new BaseChippings(clientRect, Game);
            baseChippings.LoadContent();

            // As with the join font, these Spacing changes apply to the cached font instances.
            fontLevelClear = Game.Content.Load<SpriteFont>("fonts/FontOrange54");
            fontLevelClear.Spacing = -4f;

            fontGameOver = Game.Content.Load<SpriteFont>("fonts/FontYellow64");
            fontGameOver.Spacing = -4f;

            textEffectsLevelClear = new TextEffects(Game);
            textEffectsGameOver = new TextEffects(Game);

            AddJoinGameText();

            popOutAlien = new PopOutAlien(clientRect, Game, this);
            popOutAlien.LoadContent();

            rumblers = new Rumblers();

            // Each effect needs Load, then LoadContent with the content manager, then Initialise,
            // before it can be updated or rendered.
            specialPowerupEffect = Game.Content.Load<ParticleEffect>("Emitters/StarTrail");
            specialPowerupEffect.LoadContent(Game.Content);
            specialPowerupEffect.Initialise();

            arrInvaderEffects[0] = Game.Content.Load<ParticleEffect>("Emitters/Invader1Effect");
            arrInvaderEffects[0].LoadContent(Game.Content);
            arrInvaderEffects[0].Initialise();

            arrInvaderEffects[1] = Game.Content.Load<ParticleEffect>("Emitters/Invader2Effect");
            arrInvaderEffects[1].LoadContent(Game.Content);
            arrInvaderEffects[1].Initialise();

            arrInvaderEffects[2] = Game.Content.Load<ParticleEffect>("Emitters/Invader3Effect");
            arrInvaderEffects[2].LoadContent(Game.Content);
            arrInvaderEffects[2].Initialise();

            // Forces a full collection once loading is finished and before the level starts
            // running.
            GC.Collect();

            // Called last, so the state becomes InGame only after every component exists.
            DoGameStart();
        }

        protected virtual void LoadContent()
        {
            // Level stats are always reset in non-Normal game types. In a Normal game they are
            // reset only for normal levels, so a bonus level keeps the stats from the level before
            // it.
            if (theGame.GameplayStateManager.CurrentGameType != 
                GameplayStateManager.EnumGameType.Normal
                ||
                theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelNormal)
            {
                theGame.Stats.ResetLevelStats();
            }

            LoadMyContent();
        }


        public void BeginPowerupSideGuns()
        {
        }

        public void EndPowerupSideGuns()
        {
        }

        protected virtual void DoGameStart()
        {
            // Leaves a GameOver state in place; any other state, including the default Start, is
            // replaced by InGame.
            if (CurrentGameState != GameLevelManager.GameState.GameOver)
            {
                CurrentGameState = GameLevelManager.GameState.InGame;
            }
        }
        
         //turns on game over animation this will finish with DoGameOver
        public void DoGameOverStart()
        {
            CurrentGameState = GameState.GameOverStart;
        }

        /// <summary>
        /// Setting GameOverEnd before loading the next screen matters. UpdateMain has no branch for
        /// that state, so UpdateGameOver, whose counter stays at zero or below, cannot call this
        /// method again on a later frame.
        /// </summary>
        protected virtual void DoGameOver()
        {
            Rumblers.StopAndRemoveAll();
            CurrentGameState = GameState.GameOverEnd;

            // Binds the back buffer again so the next screen does not draw into this level's
            // render target.
            theGame.GraphicsDevice.SetRenderTarget((RenderTarget2D)null);

            FreeResources();
            SoundManager.StopAllSounds();

            theGame.IsGameOver = true;

            // High scores are saved after IsGameOver is set and before the next screen is queued.
            theGame.GameplayStateManager.SaveAllNewMainHighScores();

            GameStateManagement.LoadingScreen.Load(screenManager, false, ControllingPlayer,
                new GameStateManagement.NextLevelScreen());
        }

        /// <summary>
        /// On the normal path the state and the bases are left as they are. Only rumble, the render
        /// target binding and sounds are reset before the screen is loaded.
        /// </summary>
        protected virtual void DoNextLevel()
        {
            // DoGameOver does the same cleanup and loads the same screen, so nothing below runs
            // after it.
            if (theGame.IsGameOver || !theGame.Players.IsSomeActivePlayers())
            {
                DoGameOver();
                return;
            }

            Rumblers.StopAndRemoveAll();
            theGame.GraphicsDevice.SetRenderTarget((RenderTarget2D)null);

            SoundManager.StopAllSounds();

            GameStateManagement.LoadingScreen.Load(screenManager, false, ControllingPlayer, 
                new GameStateManagement.NextLevelScreen());
        }

        /// <summary>
        /// Only the bases are disposed. If LoadMyContent has not created them yet, the method does
        /// nothing.
        /// </summary>
        public void FreeResources()
        {
            if (bases != null)
            {
                bases.Dispose();
            }
        }

        private void AddLevelClearText()
        {
            string caption = "Level Clear";
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = fontLevelClear.MeasureString(caption);
            // Centres the caption in the viewport rather than in clientRect. In a 1280 by 720
            // viewport, text measuring 400 by 60 is placed at (440, 330).
            Vector2 position = (viewportSize - textSize) / 2;
                       
            textEffectsLevelClear.AddZoomRotate(fontLevelClear, caption, position,
                0.0f, zoomTime, startZoom, endZoom, rotateTime, rotateTimeTotal, true, false, false);
        }

        // Adds the text "Game Over" to the animation process
        protected void AddGameOverText()
        {
            string caption = "GAME OVER";
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = fontGameOver.MeasureString(caption);
            // Centred the same way as the level clear caption, using the font's measured size at
            // scale 1.
            Vector2 position = (viewportSize - textSize) / 2;

            textEffectsGameOver.AddZoomRotateGrowShrink(
               fontGameOver,
               caption,
               position,
               0f,
               zoomTimeGameOver,
               startZoomGameOver,
               endZoomGameOver,
               rotateTimeGameOver,
               rotateTimeTotalGameOver,
               true, 
               growZoomTimeGameOver,
               growEndZoomGameOver, 
               false, false, true);

        }

        protected virtual void UpdateMain(GameTime gameTime)
        {
            float timeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The join prompt only animates while a player can still join, which matches the check
            // in DrawInGame.
            if (gamePlayScreen.CanPlayerJoin())
            {
                textEffectsJoinGame.Update(gameTime);
            }

            // Rumblers are updated in every state, so vibration keeps decaying even outside
            // gameplay.
            rumblers.Update(gameTime);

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

            // Particle effects advance in every state, including GameOver and NextLevel, and use
            // elapsed seconds rather than frames.
            specialPowerupEffect.Update(timeInSeconds);
            for (int i = 0; i < numInvaderParticleEffects; i++)
            {
                arrInvaderEffects[i].Update(timeInSeconds);
            }

            // Uses the same two conditions as the brighten branch in DrawMain, so the shader only
            // advances while it is being drawn.
            if ((screenManager.Game as Game1).UseMainGameRenderTarget)
            {
                if (shaderBrighten.IsEnabled)
                {
                    shaderBrighten.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Draw is not gated by this delay, so the scene is drawn, without moving, during the first
        /// 0.3 seconds.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {

            float timeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (!isUpdateDelayOver)
            {
                currentUpdateDelay -= timeInSeconds;

                // The frame that ends the delay does not call UpdateMain, so gameplay starts on
                // the following frame.
                if (currentUpdateDelay <= 0)
                {
                    isUpdateDelayOver = true;
                }
            }
            else
            {
                UpdateMain(gameTime);
            }
        }

        /// <summary>
        /// This is the only state that updates Players, playerLives and the gameplay invader
        /// bullets together. Players is updated before invadersGrid, and both the grid and
        /// invaderBullets receive the current players.
        /// </summary>
        protected virtual void UpdateInGame(GameTime gameTime)
        {
            SoundManager.Update(gameTime);
            powerupManager.Update(gameTime);
            powerUpBalls.Update(gameTime);
            floatingScores.Update(gameTime);
            theGame.Players.Update(gameTime);
            invadersGrid.Update(gameTime, theGame.Players, playerBullets);
            playerBullets.Update(gameTime);
            sideBullets.Update(gameTime);
            invaderBullets.Update(gameTime, theGame.Players);
            explodingInvaders.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            playerLives.Update(gameTime);
            twinklingStars.Update(gameTime);
            baseChippings.Update(gameTime);
            ufo.Update(gameTime);
            particlesManager.Update(gameTime);
            bases.Update(gameTime);
            trails.Update(gameTime);
            invaderTrails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);
        }


        /// <summary>
        /// Entered when DoGameOverStart sets GameOverStart.
        /// </summary>
        void UpdateGameOverStart(GameTime gameTime)
       {
               // This state lasts one frame: it arms the counter, freezes the grid, queues the
               // text and moves straight to GameOver. Calling AddGameOverText again would add
               // a second animated caption.
               gameOverTime = gameOverDelay;

           invadersGrid.StopInvadersMoving();

           AddGameOverText();
           CurrentGameState = GameState.GameOver;

       }

         void UpdateGameOver(GameTime gameTime)
       {
           // The counter is decremented before the test, so a start of 360 gives 359 frames of
           // updates, and DoGameOver runs on the 360th call.
           gameOverTime--;

           // Players and playerLives are not updated during this countdown, and invaderBullets is
           // updated without the players.
           if (gameOverTime > 0)
           {
               SoundManager.Update(gameTime);
               powerupManager.Update(gameTime);
               powerUpBalls.Update(gameTime);
               floatingScores.Update(gameTime);
               sideBullets.Update(gameTime);
               playerBullets.Update(gameTime);
               invadersGrid.Update(gameTime, theGame.Players, playerBullets);
               invaderBullets.Update(gameTime);
               explodingInvaders.Update(gameTime);
               playerExplosion.Update(gameTime);
               smallExplosions.Update(gameTime);
               twinklingStars.Update(gameTime);
               baseChippings.Update(gameTime);
               ufo.Update(gameTime);
               particlesManager.Update(gameTime);
               bases.Update(gameTime);
               trails.Update(gameTime);
               invaderTrails.Update(gameTime);
               popOutAlien.Update(gameTime);
               scoreComponent.Update(gameTime);
               textEffectsGameOver.Update(gameTime);
           }
           else
           {
               // DoGameOver moves the state to GameOverEnd, which keeps this method from running
               // again.
               DoGameOver();
           }
       }

        
        protected virtual void UpdateNextLevel(GameTime gameTime)
        {
            float timeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // At 1/60 s per frame, the 3-second delay lasts about 180 frames before DoNextLevel.
            nextLevelTime -= timeInSeconds;

            // The invaders grid, players and playerLives are frozen here while bullets, effects
            // and the level clear text keep animating.
            if (nextLevelTime > 0)
            {
                SoundManager.Update(gameTime);
                powerupManager.Update(gameTime);
                powerUpBalls.Update(gameTime);
                floatingScores.Update(gameTime);
                playerBullets.Update(gameTime);
                sideBullets.Update(gameTime);
                invaderBullets.Update(gameTime);
                explodingInvaders.Update(gameTime);
                playerExplosion.Update(gameTime);
                smallExplosions.Update(gameTime);
                twinklingStars.Update(gameTime);
                baseChippings.Update(gameTime);
                ufo.Update(gameTime);
                particlesManager.Update(gameTime);
                bases.Update(gameTime);
                trails.Update(gameTime);
                invaderTrails.Update(gameTime);
                textEffectsLevelClear.Update(gameTime);
                popOutAlien.Update(gameTime);
                scoreComponent.Update(gameTime);
            }
            else
            {
                DoNextLevel();
            }
        }

        /// <summary>
        /// Lasts one frame; it arms the countdown and hands over to NextLevel straight away.
        /// </summary>
        protected virtual void UpdateNextLevelStart(GameTime gameTime)
        {
            nextLevelTime = nextLevelDelay;
            CurrentGameState = GameState.NextLevel;

            // The Level Clear caption is only queued for normal levels; bonus levels run the same
            // countdown without it.
            if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelNormal)
            {
                AddLevelClearText();
            }
        }

        protected virtual void UpdatePlayerHitStart(GameTime gameTime)
       {
       }

         /// <summary>
         /// Everything except players, playerLives, sounds and the powerup manager keeps moving
         /// while the hit timer runs.
         /// </summary>
         protected virtual void UpdatePlayerHit(GameTime gameTime)
       {
           powerUpBalls.Update(gameTime);
           floatingScores.Update(gameTime);
           playerBullets.Update(gameTime);
           sideBullets.Update(gameTime);
           invadersGrid.Update(gameTime, theGame.Players, playerBullets);
           invaderBullets.Update(gameTime, theGame.Players);
           explodingInvaders.Update(gameTime);
           playerExplosion.Update(gameTime);
           smallExplosions.Update(gameTime);
           twinklingStars.Update(gameTime);
           baseChippings.Update(gameTime);
           ufo.Update(gameTime);
           particlesManager.Update(gameTime);
           bases.Update(gameTime);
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
        /// Stays in PlayerHitEnd, updating the scene, until the playfield settles. Each early
        /// return leaves the state unchanged, so the checks run again on the next frame.
        /// </summary>
        protected virtual void UpdatePlayerHitEnd(GameTime gameTime)
        {
            powerUpBalls.Update(gameTime);
            floatingScores.Update(gameTime);
            playerBullets.Update(gameTime);
            sideBullets.Update(gameTime);
            invadersGrid.Update(gameTime, theGame.Players, playerBullets);
            invaderBullets.Update(gameTime);
            explodingInvaders.Update(gameTime);
            playerExplosion.Update(gameTime);
            smallExplosions.Update(gameTime);
            twinklingStars.Update(gameTime);
            baseChippings.Update(gameTime);
            ufo.Update(gameTime);
            particlesManager.Update(gameTime);
            bases.Update(gameTime);
            trails.Update(gameTime);
            invaderTrails.Update(gameTime);
            popOutAlien.Update(gameTime);
            scoreComponent.Update(gameTime);

            if (playerBullets.NumActiveBullets > 0)
            {
                //the machine gun bullets go through the aliens so they dont blow up during its shot, so the game is still animating
                return;
            }

            // While the AlienSlowdown powerup is active, invader bullets still in flight do not
            // hold up the return to play.
            if ((powerupManager.CurrentPowerupType != PowerUpDownManager.PowerupTypes.AlienSlowdown) && invaderBullets.NumActiveBullets > 0)
            {
                return;
            }

            if (explodingInvaders.NumActiveInvaderPieces > 0)
            {
                return;
            }

            if (playerExplosion.NumActiveSprites > 0)
            {
                return;
            }

            // Only once no bullets, invader pieces or player explosion sprites remain are the
            // players repositioned, the invaders restarted and play resumed.
            theGame.Players.ResetPlayerPositions();
            invadersGrid.StartInvadersMoving();
            CurrentGameState = GameState.InGame;
        }

        /// <summary>
        /// Layers are drawn from back to front. First come the stars, then the powerup manager, the
        /// invader particle effects, the state's scene, the special powerup effect and finally the
        /// power-up balls. The Mercury renders sit between End and Begin, so they never run inside
        /// an open sprite batch.
        /// </summary>
        protected virtual void DrawMain(GameTime gameTime)
        {
            twinklingStars.Draw(gameTime, null);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            powerupManager.Draw(gameTime, spriteBatch);
            spriteBatch.End();


            for (int i = 0; i < numInvaderParticleEffects; i++)
            {
                MercuryRenderer.RenderEffect(arrInvaderEffects[i]);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // GameOverStart lasts a single frame and draws through DrawInGame, as do Start and the
            // End states.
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

            MercuryRenderer.RenderEffect(specialPowerupEffect);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            powerUpBalls.Draw(gameTime, spriteBatch);
            spriteBatch.End();

            // With a main render target, the frame was drawn offscreen and is now copied to the
            // back buffer together with the shockwave layer.
            if ((screenManager.Game as Game1).UseMainGameRenderTarget)
            {
                (screenManager.Game as Game1).GraphicsDevice.SetRenderTarget((RenderTarget2D)null);

                if (ShaderBrighten.IsEnabled)
                {
                    ShaderBrighten.Draw(gameTime, spriteBatch, (screenManager.Game as Game1).MainRenderTarget);

                    ShaderBrighten.DrawClient(gameTime, spriteBatch,
                            (screenManager.Game as Game1).ShockwaveRenderTarget
                            );
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    // The main target is drawn at the origin with no scaling, while the shockwave
                    // layer is placed at the client offset and scaled by ClientScale; with offsets
                    // of 0 and a scale of 1, both line up exactly.
                    spriteBatch.Draw((screenManager.Game as Game1).MainRenderTarget,
                            Vector2.Zero, Color.White);
                    spriteBatch.End();
                    // The shockwave layer is blended with One / InverseSourceAlpha, so it is
                    // treated as premultiplied alpha. It gets a batch of its own with that blend
                    // state.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    Texture2D tex = (screenManager.Game as Game1).ShockwaveRenderTarget;
                    spriteBatch.Draw(tex,
                        new Vector2(theGame.ClientLeftOffset, theGame.ClientTopOffset), null,
                            Color.White, 0.0f, Vector2.Zero, theGame.ClientScale,
                            SpriteEffects.None, 0.0f);
                    spriteBatch.End();



                }
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            DrawMain(gameTime);
        }

        /// <summary>
        /// Under Deferred sorting, later calls draw on top. The players and bullets therefore sit
        /// above the invaders and bases, and the score, lives, pop-out alien and join prompt end up
        /// topmost.
        /// </summary>
        protected virtual void DrawInGame(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            baseChippings.Draw(gameTime, spriteBatch);
            bases.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            theGame.Players.Draw(gameTime, spriteBatch);
            playerBullets.Draw(gameTime, spriteBatch);
            sideBullets.Draw(gameTime, spriteBatch);
            invaderBullets.Draw(gameTime, spriteBatch);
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
        /// Uses the same layering as DrawInGame, without the join prompt.
        /// </summary>
        protected virtual void DrawNextLevel(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            baseChippings.Draw(gameTime, spriteBatch);
            bases.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            theGame.Players.Draw(gameTime, spriteBatch);
            playerBullets.Draw(gameTime, spriteBatch);
            sideBullets.Draw(gameTime, spriteBatch);
            invaderBullets.Draw(gameTime, spriteBatch);
            floatingScores.Draw(gameTime, spriteBatch);
            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Uses the same layering as DrawInGame, without the join prompt.
        /// </summary>
        protected virtual void DrawPlayerHit(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            baseChippings.Draw(gameTime, spriteBatch);
            bases.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            theGame.Players.Draw(gameTime, spriteBatch);
            playerBullets.Draw(gameTime, spriteBatch);
            sideBullets.Draw(gameTime, spriteBatch);
            invaderBullets.Draw(gameTime, spriteBatch);
            floatingScores.Draw(gameTime, spriteBatch);
            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Uses the same layering as DrawInGame, with the Game Over caption drawn last so it sits
        /// above the scene.
        /// </summary>
        private void DrawGameOver(GameTime gameTime, SpriteBatch spriteBatch)
        {
            particlesManager.Draw(gameTime, spriteBatch);
            baseChippings.Draw(gameTime, spriteBatch);
            bases.Draw(gameTime, spriteBatch);
            smallExplosions.Draw(gameTime, spriteBatch);
            playerExplosion.Draw(gameTime, spriteBatch);
            explodingInvaders.Draw(gameTime, spriteBatch);
            ufo.Draw(gameTime, spriteBatch);
            invaderTrails.Draw(gameTime, spriteBatch);
            invadersGrid.Draw(gameTime, spriteBatch);
            trails.Draw(gameTime, spriteBatch);
            // The players are hidden once every life is lost, and stay visible otherwise.
            if (!theGame.GameplayStateManager.IsAllLivesLost)
                theGame.Players.Draw(gameTime, spriteBatch);
            playerBullets.Draw(gameTime, spriteBatch);
            sideBullets.Draw(gameTime, spriteBatch);
            invaderBullets.Draw(gameTime, spriteBatch);
            floatingScores.Draw(gameTime, spriteBatch);
            scoreComponent.Draw(gameTime, spriteBatch);
            playerLives.Draw(gameTime, spriteBatch);
            popOutAlien.Draw(gameTime, spriteBatch);
            textEffectsGameOver.Draw(gameTime, spriteBatch);
        }
        #endregion

    }
}
