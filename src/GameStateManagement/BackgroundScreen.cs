using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;

namespace GameStateManagement
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;
        TwinklingStars twinklingStars;

        ScrollingBackground scrollingBackground;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        
        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created once and reused if LoadContent runs again;
            // UnloadContent releases everything it loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            
            backgroundTexture = content.Load<Texture2D>("background");

            // The star field is bounded by the client area, while the scrolling background below
            // is sized from the game's viewport width and height.
            Rectangle clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);

			twinklingStars = new TwinklingStars(clientRect, ScreenManager.Game, null);
            // Up to 480 stars at once. The create probability value is passed through to
            // TwinklingStars as it stands.
            twinklingStars.MaxStars = 480;
            twinklingStars.StarCreateProbability = 300;
            twinklingStars.LoadContent();

            scrollingBackground = new ScrollingBackground(content,
				@"images\starbackground1",
                @"images\starparallaxbackground1",
				((Game1)ScreenManager.Game).ViewportWidth,
				((Game1)ScreenManager.Game).ViewportHeight, false);

            // Only the base star layer scrolls here. A negative speed sets the scroll direction.
            scrollingBackground.DrawParallax = false;
            scrollingBackground.BackgroundScrollSpeed = -20.0f;
        }


        /// <summary>
        /// Unload graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }


        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps this screen from starting its
            // transition off while menus sit on top, so the stars keep scrolling behind them.
            base.Update(gameTime, otherScreenHasFocus, false);

            scrollingBackground.Update(gameTime);

            twinklingStars.Update(gameTime);
        }

        #region Draw

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // The transition alpha is not applied, so the background draws at full opacity
            // whatever its transition state.

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();

            // The stars draw after the sprite batch has ended, so they layer on top of the
            // scrolling background.
            twinklingStars.Draw(gameTime, null);
        }

        
        #endregion
    }
}
