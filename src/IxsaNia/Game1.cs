#region Using Statemets
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectMercury.Renderers;
using GameStateManagement;
using EasyStorage;

#endregion

namespace IxsaNia
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
	{
        #region Field Declarations
        public bool isLogoFinished = false;
        public bool mbMarketPlaceShown = false;

        #region File handling

        private readonly ISaveDevice saveDevice;
        public bool isFileHandlingInitialised = false;
        public ISaveDevice SaveDevice { get { return saveDevice; } }

        #endregion

        protected Renderer mercuryRenderer;
        public Renderer MercuryRenderer { get { return mercuryRenderer; } }

        GameplayStateManager gameplayStateManager;
        public GameplayStateManager GameplayStateManager { get { return gameplayStateManager; } }

        private float clientPercent;
        float clientTopOffset;
        float clientLeftOffset;
        public float ClientPercent
        {
            get { return clientPercent; }
            set 
            { 
                clientPercent = value;
                // Offsets and scale derive from the percentage trimmed from each edge. At 5
                // percent on 1280x720: top offset 36, left offset 64, scale 1 - 10/100 = 0.9.
                clientTopOffset = viewportHeight * (clientPercent/100);
                clientLeftOffset = viewportWidth * (clientPercent / 100);
                clientScale = (1.0f- ((clientPercent * 2) / 100));
                // Writes back into options, so this setter must not run before options exists;
                // both file handling paths create options first.
                options.ClientPercent = value;
            }
        }
        public float ClientTopOffset { get { return clientTopOffset; } }
        public float ClientLeftOffset { get { return clientLeftOffset; } }

        private int viewportWidth = 1280;
        private int viewportHeight = 720;
        float clientScale = 1.0f;
        public float ClientScale { get { return clientScale;  } }

        public int ViewportWidth { get { return viewportWidth; } }
        public int ViewportHeight { get { return viewportHeight; } }

        GameLevelManager gameLevelManager;
        SoundManager soundManager;
        Players players;
        Stats stats;
        bool isGameOver = false;

        public Random rnd { get; private set; }
        public GameLevelManager GameLevelManager { get { return gameLevelManager; } set { gameLevelManager = value; } }
        public SoundManager SoundManager { get { return soundManager; } }
        public Players Players { get { return players; } }
        public Stats Stats { get { return stats; } }
        public bool IsGameOver { get { return isGameOver; } set { isGameOver = value; } }

        public GraphicsDeviceManager graphics;
        GameStateManagement.ScreenManager screenManager;

        RenderTarget2D shockwaveRenderTarget;
        RenderTarget2D mainRenderTarget;

        public bool UseMainGameRenderTarget
        {
            get { return true; }
        }
        public Options Options { get { return options; } }
        public HighScores HighScores { get { return highscores; } }

        public RenderTarget2D ShockwaveRenderTarget
        {
            get { return shockwaveRenderTarget; }
        }

        public RenderTarget2D MainRenderTarget
        {
            get { return mainRenderTarget; }
        }

        /// <summary>
        /// Converts pixel coordinates to 0..1 texture space over the fixed viewport size, e.g.
        /// (640,360) becomes (0.5,0.5).
        /// </summary>
        public Vector2 ScreenToGPU(Vector2 coords)
        {
            return new Vector2(coords.X / viewportWidth, coords.Y / viewportHeight);
        }

        private HighScores highscores;
        private Options options;

        #region Device selector
        public bool showDeviceNotSelectedScreen = false;
        public bool hasShownDeviceNotSelectedScreen = false;
        public bool removedDevice = false;

        // Stores the SharedSaveDevice instance previously placed into Components.
        private SharedSaveDevice sharedSaveDevice;

        // Makes sure that the user can't play until the initial device is selected.
        bool initialDeviceSelected;

        // Tracks whether the initial device selector is currently shown so we don't accidentally
        // try to show another device selector.
        bool deviceSelectorShown;
        #endregion

        #endregion

        //gamertag stuff
        public static Microsoft.Xna.Framework.GamerServices.GamerServicesComponent GamerServices { get; private set; }

        public bool ShowMarketplace(PlayerIndex playerIndex)
        {
            try
            {
                // CanBuyGame or the Guide call can throw, for example when the Guide is already
                // shown; any failure is treated as the marketplace not being shown.
                if (playerIndex.CanBuyGame())
                {
                    Guide.ShowMarketplace(playerIndex);
                    mbMarketPlaceShown = true;
                    return true;
                }
            }
            catch
            {
            }
            mbMarketPlaceShown = false;
            return false;
        }
        //End gamertag stuff

        public Game1()
        {
            TrialMessages.theGame = this;  // stored here for easy access in TrialMessages.cs

            Content.RootDirectory = "Content";
            gameplayStateManager = new GameplayStateManager(this);
            isGameOver = false;

            // Create the graphics device manager.
            this.graphics = new GraphicsDeviceManager(this);
            this.graphics.PreferredBackBufferWidth = this.viewportWidth;
            this.graphics.PreferredBackBufferHeight = this.viewportHeight;

            soundManager = new SoundManager(this);
            soundManager.LoadContent();

            stats = new Stats(this);

            // Create the screen manager component.
            screenManager = new GameStateManagement.ScreenManager(this);
            this.Components.Add(screenManager);

            mercuryRenderer = new SpriteBatchRenderer()
            {
                GraphicsDeviceService = graphics
            };


            // Set the supported languages before adding the SharedSaveDevice to the components.  Passing
            // null (the default) to SetSupportedLanguages will force EasyStorage to always use the device's
            // language (if supported).
            EasyStorage.EasyStorageSettings.SetSupportedLanguages(Language.English);
            sharedSaveDevice = new SharedSaveDevice();
            this.saveDevice = sharedSaveDevice;
            this.Components.Add(sharedSaveDevice);

            // This event will fire when the device is first selected by the user.
            sharedSaveDevice.DeviceSelected += (s, e) =>
            {
                OnDeviceSelected();
            };

            // Devices can be disconnected manually, by the user pulling a memory card or unplugging a hard drive.
            sharedSaveDevice.DeviceDisconnected += OnDeviceDisconnected;

            // The device selector will be considered canceled if the user decides not to select a device.
            sharedSaveDevice.DeviceSelectorCanceled += OnDeviceSelectorCancelled;

            //load the logo
            GameStateManagement.LogoScreen logoScreen = new GameStateManagement.LogoScreen();
            logoScreen.LogoName = "images/brasatia-logo";
            logoScreen.Time = 3;
            
            GameStateManagement.LoadingScreen.Load(screenManager, false, null, logoScreen);
        }

        void OnDeviceSelected()
        {
            initialDeviceSelected = true;
            InitialiseFileHandling();
        }

        void OnDeviceDisconnected(object sender, SaveDeviceEventArgs args)
        {
            // Nothing is asked of EasyStorage here; the game instead shows its own message and
            // turns off saving for the session.
            args.Response = SaveDeviceEventResponse.Nothing;
            this.showDeviceNotSelectedScreen = true;
            this.hasShownDeviceNotSelectedScreen = false;
            this.removedDevice = true;
            if(highscores != null)
            {
                highscores.CanSave = false;
            }
            if(options != null)
            {
                options.CanSave = false;
            }

        }

        /// <summary>
        /// Without a device, high scores and options are still created with saving off, so code
        /// that reads them finds them present and isFileHandlingInitialised becomes true on both
        /// paths.
        /// </summary>
        void OnDeviceSelectorCancelled(object sender, SaveDeviceEventArgs args)
        {
            args.Response = SaveDeviceEventResponse.Nothing;
            showDeviceNotSelectedScreen = true;
            //file handling only partially initialised as no save device selected
            highscores = new HighScores();
            highscores.CanSave = false;
            highscores.Initialize(saveDevice);

            options = new Options();
            options.CanSave = false;
            options.Initialize(saveDevice);
            // Applies the stored margin, which also updates offsets and scale.
            ClientPercent = options.ClientPercent;
            isFileHandlingInitialised = true;
        }

        void InitialiseFileHandling()
        {
            highscores = new HighScores();
            highscores.Initialize(saveDevice);

            options = new Options();
            options.Initialize(saveDevice);
            ClientPercent = options.ClientPercent;
            isFileHandlingInitialised = true;
        }

        private void ShowDeviceNotSelectedScreen(bool isDisconnected)
        {
            hasShownDeviceNotSelectedScreen = true;
            string message;
            if (!isDisconnected)
                message = "YOU HAVE NOT CHOSEN A STORAGE DEVICE.\nNO OPTIONS OR HIGH SCORES\nWILL BE SAVED FOR THIS SESSION";
            else
                message = "YOU HAVE REMOVED THE SAVE DEVICE.\nNO OPTIONS OR HIGH SCORES\nWILL BE SAVED FOR THIS SESSION";

            GameStateManagement.NewMessageBoxScreen dns = new GameStateManagement.NewMessageBoxScreen(message, 5);
            screenManager.AddScreen(dns, null);
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Players is created before base.Initialize so it exists when the components
            // initialise.
            this.players = new Players(IxsaNia.GameLevelManager.GetClientRect(this), this, null);
            this.players.LoadContent();
            base.Initialize();

            //gamertag stuff
            GamerServices = new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this);
            Components.Add(GamerServices);
            GamerServices.Initialize();
            //end gamertag stuff

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Both targets match the back buffer in size, format and multisampling so they can be
            // drawn back onto it without scaling.
            mainRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, graphics.GraphicsDevice.PresentationParameters.BackBufferHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.GraphicsDevice.PresentationParameters.DepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
            shockwaveRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, graphics.GraphicsDevice.PresentationParameters.BackBufferHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.GraphicsDevice.PresentationParameters.DepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
            mercuryRenderer.LoadContent(Content);
        }

        protected override void Update(GameTime gameTime)
        {
            // The device prompt waits until the logo has finished and then for one more second of
            // game time while the Guide is hidden.
            if (deviceSelectorShown == false && isLogoFinished)
            {
                // Don't show the device selector until after the Guide has closed
                if (!Guide.IsVisible)                
                {
                    delayCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (delayCounter >= 1)
                    {
                        // Only prompt for a device once so we don't accidentally try to show the
                        // selector while it's being shown, in case Update is still processed
                        // while the user is choosing their device.
                        deviceSelectorShown = true;
                        sharedSaveDevice.PromptForDevice();
                    }
                }
            }

            // test to see that a device has been selected before accessing the save device.
            if (showDeviceNotSelectedScreen && !hasShownDeviceNotSelectedScreen)
            {
                // The message box is only added once a screen is present, so it sits over
                // something rather than an empty screen stack; until then the check repeats each
                // frame.
                if (screenManager.GetScreens().Length > 0)
                {
                    ShowDeviceNotSelectedScreen(removedDevice);
                }
            }

            base.Update(gameTime);
        }
        float delayCounter = 0;

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
	}
}
