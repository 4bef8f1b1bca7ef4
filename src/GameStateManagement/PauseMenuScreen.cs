/*
 * Pop-up pause menu with two entries. Resume closes the menu and resumes every game sound. Quit
 * asks for confirmation first, and if the player accepts it stops all sounds and loads the
 * background and main menu screens. IsPopup keeps the screen underneath visible, and Draw dims it.
 */
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen() : base("Paused")
        {
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        /// <summary>
        /// Both cancel overloads resume sounds before the base closes the menu, so the Resume entry
        /// and a cancel press give the same result.
        /// </summary>
        protected override void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            ((IxsaNia.Game1)this.ScreenManager.Game).SoundManager.ResumeAllSounds();
            base.OnCancel(sender, e);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ((IxsaNia.Game1)this.ScreenManager.Game).SoundManager.ResumeAllSounds();
            base.OnCancel(playerIndex);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NewMessageBoxScreen confirmQuitMessageBox = new NewMessageBoxScreen("Are you sure you want to quit this game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            // The confirmation box is shown for the same controlling player. Nothing is wired to
            // its refusal, so refusing just returns to this menu.
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ((IxsaNia.Game1)this.ScreenManager.Game).SoundManager.StopAllSounds();
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }
                
        public override void Draw(GameTime gameTime)
        {
            // Darkens what lies below to two thirds of the transition alpha, then draws the menu
            // on top.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }
    }
}
