/*
 * Shows a pause popup over the game with two rows, each a controller button image beside its text,
 * and lets the player resume or ask to quit. LoadContent loads the art and works out both row
 * positions once, and Draw then slides those rows sideways during transitions. HandleInput either
 * resumes directly or opens a confirmation box. That box's events either stop the sounds and load
 * the main menu, or resume the sounds and close this screen. Draw reads positions set in
 * LoadContent, so LoadContent must run first.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using IxsaNia;

namespace GameStateManagement
{
    /// <summary>
    /// Pause screen that shows controller button images with the text for the resume and quit commands.
    /// </summary>
    class NewPauseScreen : MenuScreen
    {
        const float buttonScale = 0.65f;
        protected const string startMessage = "RESUME";
        protected const string backMessage = "QUIT";
        protected SpriteFont buttonFont;
        protected Texture2D startButton;
        protected Vector2 startButtonPos;
        protected Vector2 startMessagePos;
        protected Texture2D backButton;
        protected Vector2 backButtonPos;
        protected Vector2 backMessagePos;

        protected Microsoft.Xna.Framework.Rectangle clientRect;

        public NewPauseScreen()
            : base("Pause Menu")
        {
            IsPopup = true;

            // The entries hold the same two texts that Draw renders beside the button images.
            MenuEntryInvaders startGameMenuEntry = new MenuEntryInvaders(startMessage);
            MenuEntryInvaders quitGameMenuEntry = new MenuEntryInvaders(backMessage);

            MenuEntries.Add(startGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            startButton = ScreenManager.Game.Content.Load<Texture2D>(@"images\xboxControllerStart");
            backButton = ScreenManager.Game.Content.Load<Texture2D>(@"images\xboxControllerBack");
            buttonFont = ScreenManager.Game.Content.Load<SpriteFont>(@"fonts\FontYellow38");
            buttonFont.Spacing = -8f;

            clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Center the button and message pair on screen.
            //
            Vector2 textSize = buttonFont.MeasureString(startMessage);

            // The block height counts two rows of the start text's height, so y centres both rows
            // vertically. The width is measured per row, so each row is centred on its own.
            float totalHeight = (textSize.Y * 2);
            float y = (viewport.Height - totalHeight) / 2;

            float totalWidth = textSize.X + startButton.Width * buttonScale;

            startButtonPos.X = (viewport.Width - totalWidth) / 2;
            startButtonPos.Y = y;
            startMessagePos.X = startButtonPos.X + startButton.Width * buttonScale;
            startMessagePos.Y = startButtonPos.Y + 10;

            textSize = buttonFont.MeasureString(backMessage);
            totalWidth = textSize.X + backButton.Width * buttonScale;

            backButtonPos.X = (viewport.Width - totalWidth) / 2;
            // The back row starts one back-text height below the start row. In both rows the text
            // is drawn 10 pixels below the top of its button image.
            backButtonPos.Y = y + textSize.Y;
            backMessagePos.X = backButtonPos.X + backButton.Width * buttonScale;
            backMessagePos.Y = backButtonPos.Y + 10;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the pause menu.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            Vector2 buttonPosition;
            Vector2 messagePosition;

            // rising transition
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // TransitionPosition is squared to ease the slide. At 0.5 the offset is 0.25, which
            // moves the rows 64 pixels left while transitioning on and 128 pixels right otherwise.
            // At 0 the rows sit at the positions from LoadContent.
            buttonPosition = startButtonPos;
            messagePosition = startMessagePos;

            if (ScreenState == ScreenState.TransitionOn)
            {
                messagePosition.X -= transitionOffset * (256);
                buttonPosition.X -= transitionOffset * (256);
            }
            else
            {
                messagePosition.X += transitionOffset * (512);
                buttonPosition.X += transitionOffset * (512);
            }

            // Draw the button and its message
            spriteBatch.Draw(startButton, buttonPosition, new Rectangle(0, 0, startButton.Width, startButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

            spriteBatch.DrawString(buttonFont, startMessage, messagePosition, Color.White);

            buttonPosition = backButtonPos;
            messagePosition = backMessagePos;

            if (ScreenState == ScreenState.TransitionOn)
            {
                messagePosition.X -= transitionOffset * (256);
                buttonPosition.X -= transitionOffset * (256);
            }
            else
            {
                messagePosition.X += transitionOffset * (512);
                buttonPosition.X += transitionOffset * (512);
            }

            // Draw the button and its message
            spriteBatch.Draw(backButton, buttonPosition, new Rectangle(0, 0, backButton.Width, backButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

            spriteBatch.DrawString(buttonFont, backMessage, messagePosition, Color.White);

            spriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Leaving is checked first, so if both inputs arrive in the same frame the quit prompt
            // wins. base.HandleInput still runs afterwards for the menu entries.
            if (input.IsLeaveGame(ControllingPlayer, out playerIndex))
            {
                QuitSelected(playerIndex);
            }
            else if (input.IsResumeGame(ControllingPlayer, out playerIndex))
            {
                ResumeGame();
            }

            base.HandleInput(input);
        }

        void ResumeGame()
        {
            ((Game1)ScreenManager.Game).SoundManager.ResumeAllSounds();
            // Sounds are resumed before exiting so game audio returns as the pause screen leaves.
            ExitScreen();
        }


        void QuitSelected(PlayerIndex playerIndex)
        {
            // The one-argument constructor shows both button rows, with the A row reading QUIT and
            // the B row RESUME, which matches the accept and cancel handlers below.
            NewMessageBoxScreen messageBox = new NewMessageBoxScreen("QUIT GAME?");

            messageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            messageBox.Cancelled += ConfirmQuitMessageBoxCancelled;

            ScreenManager.AddScreen(messageBox, ControllingPlayer);
        }


        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ((Game1)ScreenManager.Game).SoundManager.StopAllSounds();
            ((Game1)ScreenManager.Game).SoundManager.PlayMessageBoxAcceptedSound();

            // Game audio is stopped and the accept sound played before LoadingScreen is asked to
            // bring up a new MainMenuScreen.
            LoadingScreen.Load(ScreenManager, false, null, new MainMenuScreen());
        }


        void ConfirmQuitMessageBoxCancelled(object sender, PlayerIndexEventArgs e)
        {
            ((Game1)ScreenManager.Game).SoundManager.PlayMessageBoxCancelledSound();
            // Cancelling the confirmation also closes the pause screen through ResumeGame, which
            // returns straight to play rather than to this menu.
            ResumeGame();
        }

        /// <summary>
        /// The method is left empty, so this screen takes no action of its own on cancel. Resuming
        /// and quitting come from the checks in HandleInput.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }
    }
}
