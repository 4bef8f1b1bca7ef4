#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using IxsaNia;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Properties

        public SpriteFont Font1
        {
            get { return font1; }
            set { font1 = value; }
        }

        public Color ColSelect
        {
            get { return colSelect; }
            set { colSelect = value; }
        }

        /// <summary>
        /// Gets the list of menu entries.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Fields

        // selection color
        private Color colSelect = Color.Yellow;

        // array of stuff
        protected List<MenuEntry> menuEntries = new List<MenuEntry>();

        // Which entry is currently selected?
        protected int selectedEntry = 0;

        // font
        SpriteFont font1 = null;

        // menu title
        protected string menuTitle;

        protected bool skipSelect = false;

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Both transitions last half a second, and Draw's slide and title fade follow that
            // timing.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Saved so the focus callbacks fire only when the selection really changes. Pressing
            // up and down in the same frame leaves it unchanged, though both sounds still play.
            int oldSelectedEntry = selectedEntry;

            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;
                (ScreenManager.Game as Game1).SoundManager.PlayMenuSelectedChangedSound();

                // Up wraps from the first entry to the last, and down wraps from the last to the
                // first. With no entries this gives -1, and the Count guards in the focus handlers
                // keep it from being used as an index.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                (ScreenManager.Game as Game1).SoundManager.PlayMenuSelectedChangedSound();

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            if (oldSelectedEntry != selectedEntry)
            {
                OnLostFocus(oldSelectedEntry, ControllingPlayer);
                OnGotFocus(selectedEntry, ControllingPlayer);
            }

            // While this is set, moving still works but select and cancel are ignored.
            if (!skipSelect)
            {
                PlayerIndex playerIndex;

                // Accept or cancel the menu?
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    (ScreenManager.Game as Game1).SoundManager.PlayMenuSelectedOptionSound();
                    OnSelectEntry(selectedEntry, playerIndex);
                }
                else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    OnCancel(playerIndex);
                }
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            if (menuEntries.Count == 0)
                return;

            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has focused a menu entry.
        /// </summary>
        protected virtual void OnGotFocus(int entryIndex, PlayerIndex? playerIndex)
        {
            if (menuEntries.Count == 0)
                return;

            // Focus callbacks need a specific player, so nothing fires when ControllingPlayer is
            // null.
            if (!playerIndex.HasValue)
                return;

            menuEntries[entryIndex].OnGotFocusEntry(playerIndex.Value);
        }


        /// <summary>
        /// Handler for when the user has unfocused a menu entry.
        /// </summary>
        protected virtual void OnLostFocus(int entryIndex, PlayerIndex? playerIndex)
        {
            if (menuEntries.Count == 0)
                return;

            if (!playerIndex.HasValue)
                return;

            menuEntries[entryIndex].OnLostFocusEntry(playerIndex.Value);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easier to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected virtual void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }
        #endregion

        #region Update and Draw

        
        /// <summary>
        /// Allows the screen the chance to update the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries show as selected only while this screen is active, so a covered menu
                // shows no highlight.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make a convenient temp var that stores the spritebatch
            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.Font;

            // draw nested-class menu entries
            Vector2 position = new Vector2(100, 150);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // use the spritebatch
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                // set the position for drawing the next entry
                position.Y += menuEntry.GetHeight(this);
            }

            // draw the menu title
            Vector2 titlePosition = new Vector2(426, 80);
            // Using half the measured text size as the origin centers the title on titlePosition.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);
            float titleScale = 1.25f;

            titlePosition.Y -= transitionOffset * 100;

            sb.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                  titleOrigin, titleScale, SpriteEffects.None, 0);

            sb.End();
        }

        #endregion
    }
}
