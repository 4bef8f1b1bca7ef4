/*
 * A pop-up menu whose only entry is Quit Game. While it is up, HandleInput checks the stored
 * player's gamepad every frame and leaves through OnCancel, which resumes sounds, as soon as that
 * pad is connected. Quitting asks for confirmation first, then stops all sounds and loads the
 * background and main menu screens.
 */
using System;

using IxsaNia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    class InsertControllerScreen : MenuScreen
    {
        /// <summary>
        /// Index into InputState.CurrentGamePadStates; it defaults to 0 and must be set before
        /// input is handled.
        /// </summary>
        int playerIndex; // Index of person using this controller

        string playerName; // Name of person using this controller

        // Player Index - used for input
        public int PlayerIndex
        {
            set { playerIndex = value; }
        }

        //Gets the name of the player whose controller got unplugged
        public string PlayerName
        {
            set
            {
                playerName = value;
                // Appends to the title on every set, so setting the name twice shows it twice.
                menuTitle += " " + playerName;
            }
        }


        public InsertControllerScreen() : base("Please Re-Insert Controller")
        {

            IsPopup = true;

            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(quitGameMenuEntry);




        }

        /// <summary>
        /// Both cancel overloads resume sounds before the base cancel runs, whether the player
        /// backs out or the pad reconnects.
        /// </summary>
        protected override void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.ResumeAllSounds();
            base.OnCancel(sender, e);

        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            (ScreenManager.Game as Game1).SoundManager.ResumeAllSounds();
            base.OnCancel(playerIndex);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Runs after the base input handling, so a reconnect closes the screen even when no
            // menu button was pressed; the cast turns the stored int into the XNA PlayerIndex
            // enum.
            if( input.CurrentGamePadStates[playerIndex].IsConnected)
            {
                OnCancel ((PlayerIndex) playerIndex);

            }

        }


        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NewMessageBoxScreen confirmQuitMessageBox =
                new NewMessageBoxScreen("Are you sure you want to quit this game?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);

        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.StopAllSounds();

            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
                                           new MainMenuScreen());



        }


        public override void Draw(GameTime gameTime)
        {
            // Darkens the screens behind the pop-up to two thirds of the current transition alpha
            // before the menu is drawn on top.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }



    }
}
