using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box which can be used to display errors and informational
    /// messages, or to ask the user to confirm an action. Supports optional callback
    /// functions to notify the code which triggered the popup when the user selects
    /// a button. The MessageBoxScreen automatically stops the game when it comes
    /// up, so any code that wants to use a popup message box should be itself be
    /// implemented as a gamestate screen so that it can interoperate with the rest
    /// of the screen system.
    /// </summary>
    class NewMessageBoxScreen : GameScreen
    {
        const float buttonScale = 0.65f;
        private const string aDefaultMessage = "QUIT";
        private const string bDefaultMessage = "RESUME";

        string message;
        Texture2D gradientTexture;
        protected SpriteFont buttonFont;

        protected Texture2D aButton;
        protected Vector2 aButtonPos;
        protected Vector2 aMessagePos;
        protected Texture2D bButton;
        protected Vector2 bButtonPos;
        protected Vector2 bMessagePos;

        bool bIncludeButtonA = false;
        bool bIncludeButtonB = false;
        bool bTimeMode = false;

        float currentTime = 0;
        float timeToShow;
        const float defaultTimeToShow = 2;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;


        /// <summary>
        /// Constructor automatically includes the standard "A is ok, B is cancel"
        /// usage text, and sets the popup to be exclusive.
        /// </summary>
        public NewMessageBoxScreen(string message)
            : this(message, null, null, true, true)
        {
            IsPopup = true;
        }

        /// <summary>
        /// This version draws only the message, without any buttons,
        /// and closes itself once the given time has passed.
        /// </summary>
        public NewMessageBoxScreen(string message, float timeToShow)
            : this(message, null, null, false, false)
        {
            IsPopup = true;
            bTimeMode = true;
            // This version does not use currentTime. The count runs down on timeToShow itself, so
            // a value of zero or less never starts the timer, and the box stays open because input
            // is ignored in timed mode.
            this.timeToShow = timeToShow;
        }

        /// <summary>
        /// These fields keep their default text unless the constructor is given text that is not
        /// null. An empty string still replaces the default.
        /// </summary>
        string aMessage = aDefaultMessage;
        string bMessage = bDefaultMessage;

        public NewMessageBoxScreen(string message, string aMessage, string bMessage, bool bIncludeButtonA, bool bIncludeButtonB)
        {
            this.message = message;
            if (aMessage != null)
            {
                this.aMessage = aMessage;
            }
            if (bMessage != null)
            {
                this.bMessage = bMessage;
            }
            this.bIncludeButtonA = bIncludeButtonA;
            this.bIncludeButtonB = bIncludeButtonB;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // Game.Content caches loaded assets, so loading these again in every box just gives
            // back the same objects.
            gradientTexture = content.Load<Texture2D>("gradient");

            aButton = ScreenManager.Game.Content.Load<Texture2D>(@"images\xboxControllerButtonA");
            bButton = ScreenManager.Game.Content.Load<Texture2D>(@"images\xboxControllerButtonB");
            buttonFont = ScreenManager.Game.Content.Load<SpriteFont>(@"fonts\FontRed38");
            buttonFont.Spacing = -8f;

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // update the timer counter;
            if (bTimeMode && timeToShow > 0)
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                timeToShow -= elapsedTime;
                if (timeToShow <= 0)
                {
                    ExitScreen();
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A timed box ignores all input, so Accepted and Cancelled are never raised for it.
            if (bTimeMode)
            {
                return;
            }
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // The event is raised before ExitScreen, so the handler can add screens or load
                // new ones while this box is still there.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = buttonFont;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            //
            // Calculate the overall message box size requirements
            //
            Vector2 mes = font.MeasureString(message);
            float totalHeight = mes.Y;
            float totalWidth = mes.X;


            Vector2 aSize = Vector2.Zero;
            Vector2 bSize = Vector2.Zero;

            if (bIncludeButtonA)
            {
                aSize = font.MeasureString(aMessage);
                aSize.X += aButton.Width * buttonScale;
                // The row height uses bButton's height even in the A row. It is the larger of the
                // unscaled button height and the text height, which makes the row taller than the
                // button as it is drawn.
                aSize.Y = MathHelper.Max(bButton.Height, aSize.Y);
                totalWidth = MathHelper.Max(totalWidth, aSize.X);
                totalHeight += aSize.Y;
            }

            if (bIncludeButtonB)
            {
                bSize = font.MeasureString(bMessage);
                bSize.X += bButton.Width * buttonScale;
                bSize.Y = MathHelper.Max(bButton.Height, bSize.Y);
                totalWidth = MathHelper.Max(totalWidth, bSize.X);
                totalHeight += bSize.Y;
            }
            // Center the button and message pair on screen.
            // 
            Vector2 pos = new Vector2(
                (viewport.Width - totalWidth) / 2,
                (viewport.Height - totalHeight) / 2);

            if (bIncludeButtonA)
            {
                // Each row is centred on its own width, not on the width of the whole box, so rows
                // of different widths are not aligned.
                aButtonPos.X = (viewport.Width - aSize.X) / 2;
                // The A row sits 10 pixels below the message text.
                aButtonPos.Y = pos.Y + mes.Y + 10;
                aMessagePos.X = aButtonPos.X + aButton.Width * buttonScale;
                aMessagePos.Y = aButtonPos.Y + 10;
            }

            if (bIncludeButtonB)
            {
                bButtonPos.X = (viewport.Width - bSize.X) / 2;
                // The B row sits 10 pixels below the message text, as the A row does, and one
                // A-row height lower when A is shown; if A is left out, aSize is zero.
                bButtonPos.Y = pos.Y + mes.Y + 10 + aSize.Y;
                bMessagePos.X = bButtonPos.X + bButton.Width * buttonScale;
                bMessagePos.Y = bButtonPos.Y + 10;
            }

            // This is the same top-left corner as pos, worked out again to build the background
            // box.
            float cy = (viewport.Height - totalHeight) / 2;
            float cx = (viewport.Width - totalWidth) / 2;
            // Add an extra 32 pixels to the left and right, and 16 to the top and bottom
            Rectangle background =
                new Rectangle((int)cx - 32, (int)cy - 16,
                (int)(totalWidth + 64), (int)totalHeight + 32);
            // The background and message text fade with the transition, but the buttons and their
            // text are drawn at full white.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw the background rectangle.
            spriteBatch.Draw(gradientTexture, background, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, message, pos, color);


            // Draw the A button and message on own line.
            if (bIncludeButtonA)
            {
                // Draw the button
                spriteBatch.Draw(aButton, aButtonPos, new Rectangle(0, 0, aButton.Width, aButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

                spriteBatch.DrawString(buttonFont, aMessage, aMessagePos, Color.White);
            }

            // Draw the B button and message on own line.
            if (bIncludeButtonB)
            {
                // Draw the button
                spriteBatch.Draw(bButton, bButtonPos, new Rectangle(0, 0, bButton.Width, bButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

                spriteBatch.DrawString(buttonFont, bMessage, bMessagePos, Color.White);
            }
            spriteBatch.End();
        }
    }
}
