/*
 * Shows a "GAME OVER" message over a scrolling star background and twinkling stars, then returns
 * to the main menu. The constructor arms a countdown and LoadContent builds the font and
 * background effects. Update counts down once per active update and animates the effects until the
 * count runs out, when a loading screen takes the player to MainMenuScreen. HandleInput can push a
 * pause screen on top, and Draw centres the text and darkens the frame during screen transitions.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;
#endregion

namespace GameStateManagement
{
    internal class GameOverScreen : GameScreen
    {
        private SpriteFont font;
        /// <summary>
        /// Remaining update calls before leaving, counted in updates rather than seconds and
        /// starting from timeDelay.
        /// </summary>
        int currentTime;
        int timeDelay = 250;
        ScrollingBackground scrollingBackground;
        TwinklingStars twinklingStars;

        #region Initialization

        public GameOverScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
            currentTime = timeDelay;

        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            font = content.Load<SpriteFont>("fonts/FontYellow48");
            // Negative spacing pulls each glyph 4 pixels closer than the font's default.
            font.Spacing = -4;
            scrollingBackground = new ScrollingBackground(
                content, @"images\starbackground1", 
                @"images\starparallaxbackground1",
                (ScreenManager.Game as Game1).ViewportWidth,
                (ScreenManager.Game as Game1).ViewportHeight,
                false);

            scrollingBackground.DrawParallax = false;
            scrollingBackground.BackgroundScrollSpeed = -100;

            Rectangle rect = GameLevelManager.GetClientRect(ScreenManager.Game);
            twinklingStars = new TwinklingStars(rect, ScreenManager.Game, null);
            twinklingStars.MaxStars = 480;
            twinklingStars.StarCreateProbability = 300;
            twinklingStars.LoadContent();

            // Resets the game clock so the time spent loading content is not handed to the next
            // Update as one large elapsed step.
            ScreenManager.Game.ResetElapsedTime();
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
            bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The countdown and animation advance only while the screen is active; with 250
            // uninterrupted active updates, the menu loads on the 250th.
            if (IsActive)
            {
                currentTime--;
                if (currentTime <= 0)
                {
                    // The load starts on the update where the count reaches zero, and the effects
                    // are not updated on that frame.
                    LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                        new MainMenuScreen());


                }
                else
                {
                    scrollingBackground.Update(gameTime);

                    twinklingStars.Update(gameTime);
                }
            }


        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

           
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];            
            // A pad counts as disconnected only if it is not connected now but was connected
            // before, so a player who never used a pad does not trigger the pause.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                input.GamePadWasConnected[playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new NewPauseScreen(), ControllingPlayer);
            }
        }

        /// <summary>
        /// Draws the game over screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            string gameOverText = "GAME OVER";
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = font.MeasureString(gameOverText);
            // Centres the text; with a 1280x720 viewport and text measuring 400x60, the position
            // is (440, 330).
            Vector2 playerPosition = (viewportSize - textSize) / 2;

            Color color = Color.White;

            // Draw the background image that scrolls.

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            scrollingBackground.Draw(spriteBatch);

            spriteBatch.DrawString(font, gameOverText, playerPosition, color);


            spriteBatch.End();

            // The stars are drawn after the batch has ended, with no batch passed to them.
            twinklingStars.Draw(gameTime, null);

            // While the screen is transitioning, darkens the whole frame by 255 minus
            // TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

            base.Draw(gameTime);
        }

        #endregion
    }
}
