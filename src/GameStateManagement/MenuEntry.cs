/*
 * Represents one line of a menu: it holds its text, raises Selected, GotFocus and LostFocus events
 * carrying the player index that caused them, and keeps a selection fade between 0 and 1. Update
 * must run each frame for the fade to move toward 1 while selected and toward 0 otherwise. Draw
 * reads that fade to size the text's pulse, and GetHeight gives the vertical space the entry
 * takes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    class MenuEntry
    {
        protected string text;

        /// <summary>
        /// Stays in the range 0 (not selected) to 1 (fully selected). Update moves it, and Draw
        /// multiplies the pulse by it, so an unselected entry settles at scale 1.
        /// </summary>
        protected float selectionFade;

        public virtual string Text
        {
            get { return text; }
            set { text = value; }
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public event EventHandler<PlayerIndexEventArgs> GotFocus;

        public event EventHandler<PlayerIndexEventArgs> LostFocus;

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // The null check skips raising the event when nothing is subscribed, because invoking
            // a null delegate would throw.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        protected internal virtual void OnGotFocusEntry(PlayerIndex playerIndex)
        {
            if (GotFocus != null)
                GotFocus(this, new PlayerIndexEventArgs(playerIndex));
        }

        protected internal virtual void OnLostFocusEntry(PlayerIndex playerIndex)
        {
            if (LostFocus != null)
                LostFocus(this, new PlayerIndexEventArgs(playerIndex));
        }

        public MenuEntry(string text)
        {
            this.text = text;
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The rate is 4 per second, so a full fade from 0 to 1 takes a quarter second. At 60
            // frames per second each frame adds about 0.067.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color colour = isSelected ? Color.Yellow : Color.White;

            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sin ranges from -1 to 1, so adding 1 gives 0 to 2. After multiplying by 0.05 and the
            // fade, a fully selected entry swings between scale 1 and 1.1, with a period of about
            // 1.05 seconds (6 rad/s).
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // The alpha is replaced with the screen's TransitionAlpha so the text fades in and out
            // with the screen.
            colour = new Color(colour.R, colour.G, colour.B, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;
            // An origin half a line down centres the text vertically on position.Y.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, colour, 0,
                                   origin, scale, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            // Adds 20 pixels to the font's line spacing as the gap between entries.
            return screen.ScreenManager.Font.LineSpacing + 20;
        }
    }
}
