/*
 * Shows a popup menu asking a player to reconnect a controller, titled with that player's name and
 * offering a single quit entry. On every input pass it polls the gamepad slot set through
 * PlayerIndex, and once that pad reports connected it dismisses itself through OnCancel, which
 * resumes all sounds. Choosing quit pushes a confirmation box: accepting stops sounds and loads
 * the main menu, and cancelling resumes sounds and exits this screen. Draw centres the entries
 * with the A-button image beside the selected one and slides everything with the screen
 * transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;

namespace GameStateManagement
{
    class NewInsertControllerScreen : MenuScreen
    {
        /// <summary>
        /// Scale for the A-button texture; centring the selected entry subtracts the button's
        /// scaled width so that text and button are centred as one unit.
        /// </summary>
        const float buttonScale = 0.65f;
        SpriteFont buttonFont;
        Texture2D aButton;
        /// <summary>
        /// Gamepad slot polled in HandleInput; it stays 0 unless PlayerIndex is set.
        /// </summary>
        int playerIndex;
        Vector2 aButtonPos = new Vector2();

        string playerName;

        public int PlayerIndex
        {
            set { playerIndex = value; }
        }

        public string PlayerName
        {
            set 
            {
                playerName = value;
                // Each assignment appends to whatever the title holds at that moment, so the title
                // reads the base text, a space, then the name, and a second assignment appends
                // again.
                menuTitle = menuTitle + " " + playerName;
            }
        }

        public NewInsertControllerScreen()
            : base("Please Re-Insert Controller")
        {
            // Marked as a popup; Draw dims whatever was drawn before it to two thirds of the
            // transition alpha.
            IsPopup = true;

            MenuEntryInvaders quitGameMenuEntry = new MenuEntryInvaders("QUIT GAME");
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
        
            MenuEntries.Add(quitGameMenuEntry);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            ContentManager content = ScreenManager.Game.Content;

            aButton = content.Load<Texture2D>(@"images\xboxControllerButtonA");
            buttonFont = content.Load<SpriteFont>(@"fonts\FontYellow38");
            // Negative spacing pulls the characters 8 pixels closer. ContentManager hands back a
            // cached instance, so this spacing also applies wherever else this asset is loaded
            // from the same manager.
            buttonFont.Spacing = -8;

            Font1 = buttonFont;
            ColSelect = Color.White;
        }


        /// <summary>
        /// Draws the main menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = buttonFont;
            Vector2 viewportSize = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            Vector2 pos = new Vector2(100, 150);
            if (ScreenState == ScreenState.TransitionOn)
                pos.X = pos.X - transitionOffset * 256;
            else
                pos.X = pos.X + transitionOffset * 512;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            float yPos = 280;

            Vector2 measureSize;
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntryInvaders menuEntry = (MenuEntryInvaders)menuEntries[i];

                // Width is measured with the screen manager's BlueFont, not the button font. A
                // name/value entry's width is the name width plus the value width.
                if (menuEntry.IsNameValue)
                {
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Name);
                    measureSize.X = measureSize.X + ScreenManager.BlueFont.MeasureString(menuEntry.Value).X;
                }
                else
                {
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Text);
                }

                bool isSelected = IsActive && (i == selectedEntry);

                if (isSelected)
                {
                    // The selected row centres text plus scaled button together, and the button
                    // sits 40 pixels right of the text and 34 above the row.
                    pos = new Vector2((viewportSize.X - measureSize.X - (aButton.Width * buttonScale)) / 2, yPos);
                    aButtonPos.X = pos.X + measureSize.X + 40;
                    aButtonPos.Y = yPos - 34;
                }
                else
                {
                    pos = new Vector2((viewportSize.X - measureSize.X) / 2, yPos);
                }

                // Example: TransitionPosition 0.5 gives offset 0.25, so the row slides 64 pixels
                // left while transitioning on and 128 pixels right otherwise.
                if (ScreenState == ScreenState.TransitionOn)
                {
                    pos.X = pos.X - transitionOffset * 256;
                    aButtonPos.X -= transitionOffset * 256;
                }
                else
                {
                    pos.X = pos.X + transitionOffset * 512;
                    aButtonPos.X += transitionOffset * 512;
                }

                // Name/value entries get only the row Y and offset and place themselves
                // horizontally, so pos is used only for plain entries.
                if (menuEntry.IsNameValue)
                {
                    menuEntry.Draw(this, yPos, transitionOffset, isSelected, gameTime);
                }
                else
                {
                    menuEntry.Draw(this, pos, isSelected, gameTime);
                }



                if (isSelected)
                    spriteBatch.Draw(aButton, aButtonPos, new Rectangle(0, 0, aButton.Width, aButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0.0f);

                // Rows stack downward from 280 by each entry's own height.
                yPos += menuEntry.GetHeight(this);
            }

            Vector2 titlePosition;
            // Title alpha follows TransitionAlpha, so the title fades with the screen.
            Color titleColor = new Color(255, 255, 255, (int)TransitionAlpha);
            float titleScale = 1.0f;

            measureSize = font.MeasureString(menuTitle);

            titlePosition = new Vector2(((viewportSize.X - measureSize.X)) / 2, yPos);
            // The title is centred on X, but its Y is fixed at 100 and rises by up to 100 pixels
            // as the transition advances.
            titlePosition.Y = 100;

            titlePosition.Y -= transitionOffset * 100;
            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.X -= transitionOffset * 256;
            else
                titlePosition.X += transitionOffset * 512;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, Vector2.Zero,
                                   titleScale, SpriteEffects.None, 0);

            spriteBatch.End();

            // During any transition a second fade over the finished frame, of 255 minus the alpha,
            // darkens the whole popup as it comes and goes.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Runs after the base menu input on every call; the screen cancels itself as soon as
            // the pad in the stored slot reports connected.
            if (input.CurrentGamePadStates[playerIndex].IsConnected == true)
                OnCancel((PlayerIndex)playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            (ScreenManager.Game as Game1).SoundManager.ResumeAllSounds();
            // Sounds are resumed before the base cancel handling runs.
            base.OnCancel(playerIndex);
        }


        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The confirmation box is pushed for the player who chose quit, and its two outcomes
            // are wired to the handlers below.
            NewMessageBoxScreen confirmQuitMessageBox = new NewMessageBoxScreen("QUIT GAME?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            confirmQuitMessageBox.Cancelled += ConfirmQuitMessageBoxCancelled;

            ScreenManager.AddScreen(confirmQuitMessageBox, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.StopAllSounds();
            (ScreenManager.Game as Game1).SoundManager.PlayMessageBoxAcceptedSound();
            // All sound is stopped first, so nothing paused carries over into the main menu.
            LoadingScreen.Load(ScreenManager, false, null, new MainMenuScreen());
        }

        void ConfirmQuitMessageBoxCancelled(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayMessageBoxCancelledSound();
            // Cancelling the quit also exits this popup and resumes all sounds, without checking
            // the controller.
            ResumeGame();
        }


        private void ResumeGame()
        {
            (ScreenManager.Game as Game1).SoundManager.ResumeAllSounds();
            ExitScreen();
        }


        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
        }
    }
}
