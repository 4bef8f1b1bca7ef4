/*
 * Shows one logo image centred on screen for a set number of seconds, then loads the next screen
 * through LoadingScreen. When IsNextScreenMainMenu is false, the next screen is a second
 * LogoScreen that is set up to lead to the main menu, so two logos play before the menu appears.
 * LogoName and Time must be set before the screen is loaded, because LoadContent loads the texture
 * named by LogoName and Update counts Time down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics; 

namespace GameStateManagement
{
    class LogoScreen : MenuScreen
    {
        Texture2D logo;
        /// <summary>
        /// Used only in the centring maths in Draw; the texture itself is drawn without scaling.
        /// </summary>
        float scale = 1f;
        /// <summary>
        /// Seconds left before EndScreen runs. Update lowers it by each frame's elapsed time.
        /// </summary>
        float time;
        string logoName;
        bool isNextScreenMainMenu;
        /// <summary>
        /// Set by EndScreen so that the next screen is loaded only once, even though later frames
        /// can still see Time at or below zero.
        /// </summary>
        bool isFinished;

        public bool IsNextScreenMainMenu
        {
            get { return isNextScreenMainMenu; }
            set { isNextScreenMainMenu = value; }
        }

        public string LogoName
        {
            get { return logoName; }
            set { logoName = value; }
        }

        public float Time
        {
            get { return time; }
            set { time = value; }
        }
        
        public LogoScreen() : base("logo")
        {
        }

        /// <summary>
        /// Either loads the main menu and raises the game's isLogoFinished flag, or queues a second
        /// 3-second logo screen whose own EndScreen will take the main-menu branch.
        /// </summary>
        public void EndScreen()
        {
            isFinished = true;
            if (IsNextScreenMainMenu)
            {
                LoadingScreen.Load(ScreenManager, false, null, new MainMenuScreen());
                ((IxsaNia.Game1)ScreenManager.Game).isLogoFinished = true;
            }
            else
            {
                LogoScreen screen = new LogoScreen();
                screen.LogoName = @"images/krazyalienz-logo";
                screen.Time = 3f;
                screen.IsNextScreenMainMenu = true;

                LoadingScreen.Load(ScreenManager, false, null, screen);
            }
        }
        
        public override void LoadContent()
        {
            base.LoadContent();
            logo = this.ScreenManager.Game.Content.Load<Texture2D>(logoName);
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            double elapsedSecs = gameTime.ElapsedGameTime.TotalSeconds;
            // At 60 frames per second each frame subtracts about 0.0167, so a Time of 3 reaches
            // zero after roughly 180 frames, and EndScreen runs on the frame after that.
            if (time <= 0 && !isFinished)
            {
                EndScreen();
            }
            else
            {
                time -= (float)elapsedSecs;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // A logo of 400x200 at scale 1 in a 1280x720 viewport gives a top-left corner of (440,
            // 260).
            Vector2 imagePosition = new Vector2(
                (viewportSize.X - logo.Width * scale) / 2,
                (viewportSize.Y - logo.Height * scale) / 2);

            spriteBatch.Begin();
            spriteBatch.Draw(logo, imagePosition, Color.White);
            spriteBatch.End();

            // Fades the logo while the screen is transitioning on or off. A resting screen has a
            // TransitionPosition of 0 and skips the fade.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

		/// <summary>
		/// Overrides the menu's input handling with an empty body, so only the timer ends this
		/// screen.
		/// </summary>
		public override void HandleInput(InputState input)
		{
		}
	}
}
