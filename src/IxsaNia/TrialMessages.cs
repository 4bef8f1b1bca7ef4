/*
 * Static helpers that push trial-mode message boxes onto a ScreenManager. Boxes that offer a
 * purchase are kept in the static screen field and get accept and cancel handlers. Accepting asks
 * Game1 to show the marketplace for the answering player, and a further message follows if that
 * call returns false. Either answer unhooks both handlers and clears screen. Each Show call stores
 * its ScreenManager for the accept handler to use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace IxsaNia
{
    class TrialMessages
    {
        /// <summary>
        /// Read by OnAcceptMarketplace, so it must be assigned before any purchase box is accepted.
        /// </summary>
        public static Game1 theGame;
        public static ScreenManager screenManager;
        /// <summary>
        /// Holds only the latest purchase box, since each new one replaces the reference; the
        /// handlers unhook from whatever box is held when they run, not from sender.
        /// </summary>
        public static NewMessageBoxScreen screen;

        public static void ShowBlasterTrialMessage( ScreenManager screenManager, bool showMarketPlace )
        {

            TrialMessages.screenManager = screenManager;

            // Without the purchase offer, the box has a single ok button and no handlers, so it is
            // not stored in screen.
            if (showMarketPlace)
            {


                screen = new NewMessageBoxScreen
                    ("Blaster game has been limited to one\nlevel for trial mode.  The full game\nincludes an unlimited number of levels!\n\nPurchase full game?", "ok", "cancel", true, true);

                screen.Accepted += OnAcceptMarketplace;

                screen.Cancelled += OnCancelMarketplace;

                screenManager.AddScreen(screen, null);

            }
            else
            {
                NewMessageBoxScreen tempScreen = new NewMessageBoxScreen
                    ("Blaster game has been limited to one\nlevel for trial mode.  The full game\nincludes an unlimited number of levels!", "ok", null, true, false);

                screenManager.AddScreen(tempScreen, null);

            }

            
        }



        public static void ShowSkillShotTrialMessage( ScreenManager screenManager, bool showMarketPlace )
        {

            TrialMessages.screenManager = screenManager;

            // Same flow as ShowBlasterTrialMessage, with the skill-shot text.
            if (showMarketPlace)
            {

                screen = new NewMessageBoxScreen
                    ("Skill-shot game has been limited to one\nlevel for trial mode.  The full game\nincludes over 20 unique fun levels!\n\nPurchase full game?", "ok", "cancel", true, true);

                screen.Accepted += OnAcceptMarketplace;

                screen.Cancelled += OnCancelMarketplace;

                screenManager.AddScreen(screen, null);

            }
            else
            {
                NewMessageBoxScreen tempScreen = new NewMessageBoxScreen
                    ("Skill-shot game has been limited to one\nlevel for trial mode.  The full game\nincludes over 20 unique fun levels!", "ok", null, true, false);

                screenManager.AddScreen(tempScreen, null);

            }
        }

        /// <summary>
        /// This box, like the two after it, always offers the purchase, so it always replaces
        /// screen and hooks both handlers.
        /// </summary>
        public static void ShowOptionTrialMessage(ScreenManager screenManager)
        {

            TrialMessages.screenManager = screenManager;
            screen = new NewMessageBoxScreen
                ("This option cannot be changed in trial mode.\n\nPurchase full game?", "ok", "cancel", true, true);

            screen.Accepted += OnAcceptMarketplace;

            screen.Cancelled += OnCancelMarketplace;

            screenManager.AddScreen(screen, null);
        }

        public static void ShowSaveOptionsTrialMessage(ScreenManager screenManager)
        {

            TrialMessages.screenManager = screenManager;
            screen = new NewMessageBoxScreen
                ("Options will not be saved to a storage\ndevice in trial mode.They will be\napplied for this session only.\n\nPurchase full game?", "ok", "cancel", true, true);

            screen.Accepted += OnAcceptMarketplace;

            screen.Cancelled += OnCancelMarketplace;

            screenManager.AddScreen(screen, null);
        }

        public static void ShowPlayerLimitsTrialMessage(ScreenManager screenManager)
        {

            TrialMessages.screenManager = screenManager;
            screen = new NewMessageBoxScreen
                ("Trial mode is limited to\na maximum of 2 players.\n\nPurchase full game?", "ok", "cancel", true, true);

            screen.Accepted += OnAcceptMarketplace;

            screen.Cancelled += OnCancelMarketplace;

            screenManager.AddScreen(screen, null);
        }


        //implementation of the EventHandler
        public static void OnAcceptMarketplace(object sender, PlayerIndexEventArgs args)
        {
            //Call the game class method to listen for a gamer profile that has the ability to go to marketplace and show it
            bool boughtGame = theGame.ShowMarketplace(args.PlayerIndex);

            // A false result from ShowMarketplace is treated as the player lacking purchase rights
            // and gets a follow-up message.
            if (!boughtGame)
            {
                NewMessageBoxScreen screen2 = new NewMessageBoxScreen
                    ("YOU DON'T HAVE THE PRIVELEGES\n TO BUY THE GAME. PLEASE SIGN\nINTO AN ACCOUNT WHICH DOES.", 5);

                screenManager.AddScreen(screen2, null);
            }
            //handles removing the event handler
            screen.Accepted -= OnAcceptMarketplace;

            screen.Cancelled -= OnCancelMarketplace;

            // Cleared so the next purchase box starts from a fresh reference.
            screen = null;

         }

        /// <summary>
        /// Cancelling only unhooks the handlers and clears screen; no further message is shown.
        /// </summary>
        public static void OnCancelMarketplace(object sender, PlayerIndexEventArgs args)
        {
            screen.Accepted -= OnAcceptMarketplace;

            screen.Cancelled -= OnCancelMarketplace;

            screen = null;

        }


    }
}
