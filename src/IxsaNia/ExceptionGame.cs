/*
 * A separate game that runs after a crash and receives the caught exception. On the first frame
 * where the system guide is free, it opens a message box offering to exit or view details.
 * Choosing details makes Draw print the exception's full text on a black screen; any other answer
 * exits. The message box needs gamer services, so Initialize either reuses the component Game1
 * holds or creates a new one.
 */
using System;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics; 
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaNia
{

    public class ExceptionGame : Game
    {
        
        private const string errorTitle = "Unexpected Error";
        /// <summary>
        /// Button order matters: the callback treats index 1, the details button, as the only
        /// answer that keeps the game running.
        /// </summary>
        private static readonly string[] errorButtons = new[] { "Exit to Dashboard", "View Error Details" };
        private const string errorMessage = "The game had an unexpected error and had to shut down. We're sorry for the inconvenience.";
        
        private readonly Exception exception;

        /// <summary>
        /// Set only after BeginShowMessageBox returns. If the call throws, the flag stays false and
        /// the box is tried again on the next Update.
        /// </summary>
        private bool shownMessage;
        /// <summary>
        /// Written by the message box callback and read by Draw on later frames.
        /// </summary>
        private bool displayException;
        
        private SpriteBatch batch;
        private SpriteFont font;

        public ExceptionGame(Exception e)
        {
            // The manager is not kept in a field; its constructor registers it with the game,
            // which is enough for the 1280x720 back buffer preference to apply.
            new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = 1280,
                PreferredBackBufferHeight = 720
            };
            
            exception = e;

            Content.RootDirectory = "Content";
        }

		protected override void Initialize()
		{
            // A new component is added before base.Initialize. The one held by Game1 is added only
            // after base.Initialize has run.
            if (Game1.GamerServices == null)
            {
                this.Components.Add(new GamerServicesComponent(this));
            }

			base.Initialize();

			if (Game1.GamerServices != null)
			{
				this.Components.Add(Game1.GamerServices);
			}
		}

            protected override void LoadContent()
            {
            batch = new SpriteBatch(GraphicsDevice);
            // The font is used only for the exception text.
            font = Content.Load<SpriteFont>("Fonts/Pericles12");
        }

        protected override void Update(GameTime gameTime)
        {
            if (!shownMessage)
            {
                try
                {
                    // Guide.BeginShowMessageBox should only be called when Guide.IsVisible is false
                    if (!Guide.IsVisible)
                    {
                        // The call returns at once and the player's answer arrives later in the
                        // callback, so displayException changes on some later frame.
                        Guide.BeginShowMessageBox(0, errorTitle, errorMessage, errorButtons, 0, MessageBoxIcon.Error,
                            ar => {
                                // if -1 or 0, exit
                                if (Guide.EndShowMessageBox(ar) != 1)
                                {
                                    Exit();
                                    return;
                                }
                                // else show the message on the screen
                                displayException = true;
                                }, null);
                        shownMessage = true;
                    }
                }
                catch
                {
                    // we've already displayed a detailed message
                    // so we can ignore anything that went wrong here
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            if (displayException)
            {
                Vector2 pos;
                Viewport viewport = GraphicsDevice.Viewport;
                // Text starts at the top-left of the title-safe area so screens that crop their
                // edges do not cut it off.
                pos = new Vector2(viewport.TitleSafeArea.X, GraphicsDevice.Viewport.TitleSafeArea.Y);
                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                batch.DrawString(font, exception.ToString(), pos, Color.White);
                batch.End();
            }

            base.Draw(gameTime);
        }
    }
}
