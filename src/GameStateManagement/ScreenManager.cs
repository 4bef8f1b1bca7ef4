#region using

using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Keeps the stack of screens, with the last in the list on top. Screens are updated top-down
    /// and drawn bottom-up.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont redFont;
        SpriteFont blueFont;
        SpriteFont titleFont;
        Texture2D blankTexture;

        /// <summary>
        /// Screens added before Initialize have their content loaded later, in LoadContent, instead
        /// of in AddScreen.
        /// </summary>
        bool isInitialized;

        bool traceEnabled;

        #endregion

        #region Properties


        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }
        
        public SpriteFont RedFont
        {
            get { return redFont; }
        }
        
        public SpriteFont BlueFont
        {
            get { return blueFont; }
        }

        public SpriteFont TitleFont
        {
            get { return titleFont; }
        }

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }


        #endregion

        /// <summary>
        /// List order is draw order: index 0 is drawn first and the last entry is topmost.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();

        // I hope nobody steps in here, this is a copy of our screens
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            font = content.Load<SpriteFont>("menufont");
            blankTexture = content.Load<Texture2D>("blank");
            redFont=content.Load<SpriteFont>(@"fonts\FontRed38");
            // A negative spacing pulls each character 8 pixels closer to the one before it.
            redFont.Spacing=-8;
            blueFont = content.Load<SpriteFont>(@"fonts\Fontblue38");
            blueFont.Spacing = -8;
            titleFont = content.Load<SpriteFont>(@"fonts\FontOrange64");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            // Screens added during this loop wait until the next frame to update. Removed ones are
            // also dropped from the copy by RemoveScreen.
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is not active, this starts true, so no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Taking entries from the end visits the topmost screen first.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // Only the topmost screen that is transitioning on or active gets input. A
                        // pause screen over gameplay, for instance, takes the input.
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            // Writes the screen type names, bottom to top, separated by commas.
            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        #region Add/Remove from ScreenMgr

        /// <summary>
        /// Draws any GameScreens in our collection after thier update.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                // Hidden screens are skipped. Later entries draw over earlier ones.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;
                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        /// <param name="screen"></param>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Before initialization, loading waits for the manager's own LoadContent loop.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        /// <param name="screen"></param>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Removing the screen from the update copy stops it from being updated later in the
            // same frame.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        /// <returns></returns>
        public GameScreen[] GetScreens()
        {
            // This returns a copy, so changing the array does not add or remove screens.
            return screens.ToArray();
        }
        #endregion

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // alpha 0 leaves the frame unchanged and 255 blacks it out. GameplayScreen passes 255
            // minus TransitionAlpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }
    }
}
