/*
 * Shows the options menu: nine toggle and action entries over a scrolling star background, with a
 * line of help text under the selected entry and a "back" prompt at the bottom. Each toggle entry
 * is built from a pair of getter methods that supply its label and its current On/Off value, and
 * its Selected handler changes the matching setting on the game's Options object. Drawing is done
 * in two layers: the background is drawn into the game's main render target and the menu into a
 * second, transparent target. Both are then put on the back buffer, and the menu layer is offset
 * and scaled to the TV client area. LoadContent must run before Draw, because Draw relies on the
 * fonts, textures, background and outline it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using IxsaNia;
using static IxsaNia.Options;

namespace GameStateManagement
{
    /// <summary>
    /// A menu screen whose entries are drawn by this class's own Draw, not the base layout, so that
    /// it can add the A-button marker, help text and the TV-area outline.
    /// </summary>
    internal class OptionsScreen :
        MenuScreen
    {
        private const float buttonScale = 0.65f;     // Scale for the X & Y buttons

        #region Fields

        /// <summary>
        /// Help lines are looked up by the selected entry's index, so the order here must match the
        /// order in which the constructor adds entries to MenuEntries. There are nine lines for
        /// nine entries.
        /// </summary>
        private string[] explanations =
        {
            "TURN POWERUPS/DOWNS ON OR OFF FOR NORMAL GAME MODE",
            "SHARE ROCKETS, MULIT-BULLETS & GREASED-LIGHTNING",
            "TURN MUSIC ON OR OFF",
            "TURN SOUND FX ON OR OFF",
            "TURN VOICE ON OR OFF",
            "TURN KRAZY ALIEN ON OR OFF",
            "ADJUST SCREEN SIZE FOR YOUR TV",
            "SEE CREDITS",
            "SAVE OPTIONS FOR NEXT TIME YOU PLAY"
        };

        /// <summary>
        /// Screen position of the A-button marker. It is set from the selected entry's position
        /// while the menu is drawn, so it ends up beside that entry's text.
        /// </summary>
        private Vector2 aButtonPos = new Vector2();
        private OptionsData prevOptions;            // Backup if user cancels

        SpriteFont buttonFont;                      // Button message font
        SpriteFont expFont;                         // Explanation text font

        Texture2D bButton;                          // A button image
        Vector2 bButtonPos;                         // Backbutton position
        Vector2 bMessagePos;                        // Back button message text pos
        Texture2D aButton;                          // Arrow button image
        const string bMessage = "BACK TO MAIN MENU";        // Back button message

        ScrollingBackground scrollingBackground;
        TwinklingStars twinklingStars;               // Twinkling stars in the background.

        Rectangle clientRect;                       // The visible screen area of a tv
        BasicPrimitives screenSizeRect;             // Shows tv screen area
        /// <summary>
        /// True only while the Screen Size entry has focus, set by its GotFocus and LostFocus
        /// handlers. While true, Draw overlays the visible-TV outline.
        /// </summary>
        bool bDrawScreenRect;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs the options screen.
        /// </summary>
        public OptionsScreen()
            : base("Options")
        {
            // Toggle entries take the name and value getter methods rather than fixed strings, so
            // the value shown comes from the game's current state.
            MenuEntryInvaders powerupsMenuEntry = new MenuEntryInvaders(GetPowerupsNameString, GetPowerupsValueString);
            MenuEntryInvaders sharePowerupsMenuEntry = new MenuEntryInvaders(GetSharePowerupsNameString, GetSharePowerupsValueString);
            MenuEntryInvaders musicMenuEntry = new MenuEntryInvaders(GetMusicNameString, GetMusicValueString);
            MenuEntryInvaders soundFXMenuEntry = new MenuEntryInvaders(GetSoundFXNameString, GetSoundFXValueString);
            MenuEntryInvaders voiceMenuEntry = new MenuEntryInvaders(GetVoiceNameString, GetVoiceValueString);
            MenuEntryInvaders alienMenuEntry = new MenuEntryInvaders(GetAlienNameString, GetAlienValueString);
            // These three entries are plain text with no value part. In Draw they are measured by
            // Text, not by Name plus Value.
            MenuEntryInvaders screenSizeMenuEntry = new MenuEntryInvaders("Screen Size");
            MenuEntryInvaders creditsMenuEntry = new MenuEntryInvaders("Credits");
            MenuEntryInvaders SaveMenuEntry = new MenuEntryInvaders("Save");

            // Only Selected is handled on most entries. Screen Size also handles focus changes, so
            // the outline shows just while that entry is highlighted.
            SaveMenuEntry.Selected += SaveMenuEntrySelected;
            powerupsMenuEntry.Selected += PowerupsEntrySelected;
            voiceMenuEntry.Selected += VoiceEntrySelected;
            sharePowerupsMenuEntry.Selected += SharePowerupsEntrySelected;
            musicMenuEntry.Selected += MusicMenuEntrySelected;
            soundFXMenuEntry.Selected += SoundFXMenuEntrySelected;
            alienMenuEntry.Selected += AlienMenuEntrySelected;
            screenSizeMenuEntry.Selected += ScreenSizeMenuEntrySelected;
            screenSizeMenuEntry.GotFocus += ScreenSizeMenuEntryGotFocus;
            screenSizeMenuEntry.LostFocus += ScreenSizeMenuEntryLostFocus;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;

            // Adding order sets each entry's index. That index picks the help line from
            // explanations, so reordering these lines without reordering that array shows the
            // wrong help text.
            MenuEntries.Add(powerupsMenuEntry);
            MenuEntries.Add(sharePowerupsMenuEntry);        // Should leave in this order.
            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(soundFXMenuEntry);
            MenuEntries.Add(voiceMenuEntry);
            MenuEntries.Add(alienMenuEntry);
            MenuEntries.Add(screenSizeMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(SaveMenuEntry);
        }

        /// <summary>
        /// Fire up the back button and backround images
        /// </summary>
        public override void LoadContent()
        {
            // The base content is loaded first. Everything below uses ScreenManager's game,
            // content manager and graphics device.
            base.LoadContent();

            // Get Game from ScreenManager
            Game1 game = ScreenManager.Game as Game1;

            // Get content from ScreenManager
            ContentManager content = ScreenManager.Game.Content;

            // Backup for users that cancel
            prevOptions = game.Options.CurrentOptionsData;

            // Get contents
            aButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonA");
            // The B-button image is used for the "back to main menu" prompt at the bottom of the
            // screen.
            bButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonB");
            buttonFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontYellow38");
            // A negative Spacing pulls the characters of the loaded font closer together. Both
            // fonts get the same tightening.
            buttonFont.Spacing = -8;
            expFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontOrange38");
            expFont.Spacing = -8;

            // The background is sized to the game viewport and scrolls only its main layer;
            // parallax is turned off just below.
            scrollingBackground = new ScrollingBackground(content, "images\\starbackground1",
                "images\\starparallaxbackground1",
                game.ViewportWidth,
                game.ViewportHeight, 
                false);

            scrollingBackground.DrawParallax = false;
            // This sets the scrolling speed of the background layer; its sign sets the direction
            // it scrolls in.
            scrollingBackground.BackgroundScrollSpeed = -100;

            // clientRect is the visible TV area. It bounds the twinkling stars and is used to
            // place the back prompt and the screen-size outline.
            clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);

            // The star field is limited to the client rectangle. A cap of 800 stars and a creation
            // probability of 300 make the field sparser than the default.
            this.twinklingStars = new TwinklingStars(clientRect, ScreenManager.Game, null);

            this.twinklingStars.MaxStars = 800;
            this.twinklingStars.StarCreateProbability = 300; // Bigger number less stars => default is 100.
            this.twinklingStars.LoadContent();

            // Get the back button pos
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 bMessageSize = buttonFont.MeasureString(OptionsScreen.bMessage);
            // The B button and its message are centred together as one unit, then nudged 10 pixels
            // right. For example, in a viewport 1280 wide, with a button 100 wide (65 after the
            // 0.65 scale) and a message 400 wide: (1280 − 65 − 400) / 2 + 10 = 417.5. Vertically,
            // the button sits 20 pixels above the client bottom less its scaled height.
            bButtonPos = new Vector2((viewportSize.X - (bButton.Width * buttonScale) - bMessageSize.X) / 2 + 10,
                (clientRect.Top + clientRect.Height - (bButton.Height * buttonScale) - 20));
            // The message starts 10 pixels after the scaled button and sits 10 pixels lower than
            // the button's top.
            bMessagePos = new Vector2(bButtonPos.X + (bButton.Width * buttonScale) + 10,
                (clientRect.Top + clientRect.Height -(bButton.Height * buttonScale) - 10));

            // Create the area of the tv we can see
            screenSizeRect = new BasicPrimitives(game.GraphicsDevice);
            // The outline's corners are the client rectangle inset by the game's left and top
            // client offsets on every side. ScreenSizeMenuEntrySelected rebuilds it in the same
            // way whenever the size changes.
            screenSizeRect.CreateSquare(
                new Vector2(clientRect.X + game.ClientLeftOffset, clientRect.Y + game.ClientTopOffset),
                new Vector2(clientRect.Right - game.ClientLeftOffset, clientRect.Bottom - game.ClientTopOffset));
            // The outline is drawn white and 4 units thick.
            screenSizeRect.Colour = Color.White;
            screenSizeRect.Thickness = 4;
        }

        /// <summary>
        /// NAme functions
        /// </summary>
        /// <returns></returns>
        string GetGameTypeNameString()
        {
            // The game-type and difficulty getters below follow the same name and value pattern as
            // the other entries.
            return "Game Type:";
        }

        string GetGameTypeValueString()
        {
            return (ScreenManager.Game as Game1).GameplayStateManager.GetCurrentGameTypeString();
        }

        string GetGameDifficultyNameString()
        {
            return "Difficulty:";
        }

        string GetGameDifficultyValueString()
        {
            return (ScreenManager.Game as Game1).GameplayStateManager.GetCurrentDifficultyString();
        }

        string GetSharePowerupsNameString()
        {
            return "Share Powerups:";
        }

        /// <summary>
        /// Each value getter turns a boolean setting into "On" or "Off" for its menu entry.
        /// </summary>
        string GetSharePowerupsValueString()
        {
            if ((ScreenManager.Game as Game1).Options.IsSharePowerups)
                return "On";
            return "Off";
        }

        string GetPowerupsNameString()
        {
            return "Powerups:";
        }

        string GetPowerupsValueString()
        {
            if ((ScreenManager.Game as Game1).Options.IsPowerupsOn)
                return "On";
            return "Off";
        }

        string GetVoiceNameString()
        {
            return "Voice:";
        }

        string GetVoiceValueString()
        {
            if ((ScreenManager.Game as Game1).Options.IsVoiceOn)
                return "On";
            return "Off";
        }

        string GetMusicNameString()
        {
            return "Music:";
        }

        string GetMusicValueString()
        {
            // Music, sound FX and alien values are read from GameplayStateManager. The powerup,
            // share-powerup and voice values are read from Options.
            if ((ScreenManager.Game as Game1).GameplayStateManager.IsMusicOn)
                return "On";
            return "Off";
        }

        string GetSoundFXNameString()
        {
            return "Sound FX:";
        }

        string GetSoundFXValueString()
        {
            if ((ScreenManager.Game as Game1).GameplayStateManager.IsSoundFxOn)
                return "On";
            return "Off";
        }

        string GetAlienNameString()
        {
            return "Krazy Alien:";
        }

        string GetAlienValueString()
        {
            if ((ScreenManager.Game as Game1).GameplayStateManager.IsShowAlien)
                return "On";
            return "Off";
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the background and the stars.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The background and stars are advanced on every call, before the base class handles
            // menu and transition updates.
            scrollingBackground.Update(gameTime);
            twinklingStars.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Get important objects from ScreenManager
            Game1 game = (ScreenManager.Game as Game1);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont titleFont = ScreenManager.TitleFont;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // set up the place where we'll draw text and matrix
            Vector2 position = new Vector2(100, 150);

            // The menu moves right and left for the screen transitions

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // The transition offset is the square of TransitionPosition. For example, at a
            // position of 0.5 the offset is 0.25, which moves the menu 64 pixels left (0.25 × 256)
            // while it transitions on, or 128 pixels right (0.25 × 512) otherwise.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw first render target to main back buffer (i.e first to screen)
            game.GraphicsDevice.SetRenderTarget(game.MainRenderTarget);
            // The background is drawn into the main render target in its own batch, and the stars
            // are drawn after that batch ends.
            spriteBatch.Begin();
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();

            twinklingStars.Draw(gameTime, null);

            // Draw the menu into the other render target
            game.GraphicsDevice.SetRenderTarget(game.ShockwaveRenderTarget);
            // The menu target is cleared to fully transparent black, so that only the pixels drawn
            // on it later cover the background when it is put on the screen.
            game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // make the menu elements surround the position
            float transitionOffset2 = (float)Math.Pow(TransitionPosition, 2);

            // Entries are stacked from y = 120, and each one moves yPos down by its own height.
            float yPos = 120;

            // The loop measures and places each entry, draws it, and draws the A-button marker
            // next to the selected entry.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Get the menu entry
                MenuEntryInvaders menuEntry = (MenuEntryInvaders)(menuEntries[i]);

                // An entry is highlighted only when this screen is active and its index equals
                // selectedEntry.
                bool isSelected = IsActive && (i == selectedEntry);

                Vector2 measureSize;

                // A name and value entry's width is the width of its name plus the width of its
                // value, both measured in BlueFont.
                if (menuEntry.IsNameValue)
                {
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Name);
                    measureSize.X += ScreenManager.BlueFont.MeasureString(menuEntry.Value).X;
                }
                else
                {
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Text);
                }

                if (isSelected)
                {
                    // The selected entry is centred together with the scaled A button, which sits
                    // 40 pixels to the right of the text and 34 pixels above the entry's y
                    // position. Unselected entries are centred on their text alone.
                    position = new Vector2((viewportSize.X - measureSize.X - (aButton.Width * buttonScale)) / 2, yPos);
                    aButtonPos.X = position.X + measureSize.X + 40;
                    aButtonPos.Y = yPos - 34;
                }
                else
                    position = new Vector2((viewportSize.X - measureSize.X) / 2, yPos);

                // The same transition shift is applied to each entry and to the A-button position,
                // so that the marker moves together with the menu.
                if (ScreenState == ScreenState.TransitionOn)
                {
                    position.X -= transitionOffset2 * 256;
                    aButtonPos.X -= transitionOffset2 * 256;
                }
                else
                {
                    position.X += transitionOffset2 * 512;
                    aButtonPos.X += transitionOffset2 * 512;
                }

                if (menuEntry.IsNameValue)
                {
                    // Name/value entries receive yPos and the transition offset rather than a
                    // position, so they place themselves.
                    menuEntry.Draw(this, yPos, transitionOffset2, isSelected, gameTime);
                }
                else
                {
                    // Plain text entries are drawn at the centred and shifted position computed
                    // above.
                    menuEntry.Draw(this, position, isSelected, gameTime);
                }

                // The marker is drawn at 0.65 scale in the menu batch, on top of the entry it
                // belongs to.
                if (isSelected)
                {
                    spriteBatch.Draw(aButton, aButtonPos, new Rectangle(0, 0, aButton.Width, aButton.Height),
                    Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);
                }

                // After the loop, yPos lies just below the last entry, which is where the help
                // text goes.
                yPos += menuEntry.GetHeight(this);
            }

            // Draw the explanation text.

            string explanation = explanations[selectedEntry];
            // Help text is drawn at 0.75 scale. Its measured size is scaled by the same amount so
            // that the centring uses the size it is actually drawn at.
            Vector2 textSize = expFont.MeasureString(explanation) * 0.75f;
            // The help text is centred across the viewport, 20 pixels below the last menu entry.
            Vector2 textPosition = new Vector2((viewport.Width - textSize.X) / 2, yPos + 20);

            if (ScreenState == ScreenState.TransitionOn)
                textPosition.X -= transitionOffset2 * 256;
            else
                textPosition.X += transitionOffset2 * 512;
            
            // The help text is shifted sideways with the menu during transitions.
            spriteBatch.DrawString(this.expFont, explanation, textPosition, Color.White, 0, 
                Vector2.Zero, .75f, SpriteEffects.None, 0);

            // Draw the menu title in the upper left hand corner
            Color titleColor = new Color(255, 255, 255, (int)TransitionAlpha);
            // The x position is computed from yPos, but the y value is then replaced. The title is
            // centred horizontally, placed at y = 20, and lifted by up to 100 pixels as the
            // transition offset grows.
            float titleScale = 1f;
            Vector2 menuTitleSize = titleFont.MeasureString(menuTitle);
            Vector2 menuTitlePos = new Vector2((viewportSize.X - menuTitleSize.X) / 2, yPos);
            menuTitlePos.Y = 20;
            menuTitlePos.Y -= transitionOffset * 100;

            // The title slides sideways with the same 256 and 512 factors as the rest of the menu.
            if (ScreenState == ScreenState.TransitionOn)
                        menuTitlePos.X -= transitionOffset * 256;
                    else
                        menuTitlePos.X += transitionOffset * 512;

            // The title's alpha comes from TransitionAlpha, so it fades as well as slides.
            spriteBatch.DrawString(titleFont, menuTitle, menuTitlePos, titleColor,
                0, Vector2.Zero, titleScale, SpriteEffects.None, 0);
            
            // The back prompt's position is worked out again here in the same way as in
            // LoadContent, then shifted with the transition. Changing one calculation without the
            // other would make the prompt jump once the screen is drawn.
            Vector2 messageSize = buttonFont.MeasureString(OptionsScreen.bMessage);
            bButtonPos = new Vector2((viewportSize.X - (bButton.Width * buttonScale) - messageSize.X) / 2 + 10,
                (clientRect.Top + clientRect.Height - bButton.Height * buttonScale - 20));
            bMessagePos = new Vector2(bButtonPos.X + (bButton.Width * buttonScale) + 10,
                (clientRect.Top + clientRect.Height - bButton.Height * buttonScale - 10));

            // The B button and its message receive the same sideways shift, so they stay side by
            // side.
            if (ScreenState == ScreenState.TransitionOn)
            {
                bButtonPos.X -= transitionOffset * 256;
                bMessagePos.X -= transitionOffset * 256;
            }
            else
            {
                bButtonPos.X += transitionOffset * 512;
                bMessagePos.X += transitionOffset * 512;
            }

            // The B button is drawn at 0.65 scale. Its message is drawn at full size in the yellow
            // button font.
            spriteBatch.Draw(bButton, bButtonPos, new Rectangle(0, 0,  bButton.Width, bButton.Height),
                    Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);

            spriteBatch.DrawString(this.buttonFont, OptionsScreen.bMessage, bMessagePos, Color.White,
                0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

            // Ending this batch completes the menu layer, so its render target can be read as a
            // texture once the back buffer is selected.
            spriteBatch.End();

            // Draw final image to the back buffer.
            game.GraphicsDevice.SetRenderTarget(null);
            // The main target, holding the background and stars, is copied to the back buffer at
            // the origin, with no offset or scaling.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(game.MainRenderTarget,
                Vector2.Zero, Color.White);
            spriteBatch.End();


            // With One / InverseSourceAlpha (AlphaBlend, in a batch of its own), the menu layer is
            // added over the background wherever its pixels have alpha, and the transparent parts
            // cleared earlier leave the background showing through.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // A render target can be drawn as a texture. The menu layer is placed at the client
            // offsets and scaled by ClientScale, so it fits the TV area set with the Screen Size
            // entry.
            Texture2D shockWaveTexture = game.ShockwaveRenderTarget;
            spriteBatch.Draw(shockWaveTexture,
                new Vector2(game.ClientLeftOffset, game.ClientTopOffset),
                null,
                 Color.White,
                 0.0f,
                 new Vector2(0, 0),
                game.ClientScale,
                 SpriteEffects.None,
                 0);

            // The outline is added only while the Screen Size entry has focus, in the same batch
            // as the menu layer.
            if (bDrawScreenRect)
                screenSizeRect.RenderSquarePrimitive(spriteBatch);

            spriteBatch.End();

            // The back buffer is faded to black by 255 − TransitionAlpha while the screen is still
            // transitioning.
            if (TransitionPosition > 0f)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and
        /// difficulty setting.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The out parameter is required by IsBack; the player index it returns is not used
            // here.
            PlayerIndex playerIndex;

            Game1 game = (ScreenManager.Game as Game1);

            // Exit the options screen.
            if (input.IsBack(null, out playerIndex))
            {
                // New sound for quiting back to the menu
                game.SoundManager.PlayBackToMainMenuSound();
                // Pressing back plays the return sound and leaves the screen without saving. The
                // base class then still receives this input.
                ExitScreen();
            }

            // The base class handles moving the selection and choosing entries.
            base.HandleInput(input);
        }

        /// <summary>
        /// Event handler for when the Game Type flag changes.
        /// </summary>
        void GameTypeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).Options.CycleGameType();
        }

        /// <summary>
        /// Event handler for when the Credits is selected
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The credits are shown in a message box screen with an "ok" button, stacked on top of
            // this screen.
            this.ScreenManager.AddScreen(new NewMessageBoxScreen(
                "Programming and Graphics: Alex Morgan\n"
                + "Logo Design: Sam Morgan\n"
                + "Testing: Max & Mia Morgan, Chris Fielding\n"
                + "Multi-player testing: Ben, Paul &\nRuth Morgan\n"
                + "Music: R.Patel\n"
                + "Patience: Helen Morgan\n"
                + "\ncopyright ExampleGames 2010\nwww.examplegames.example",
                "ok", null, true, false), null);
        }

        /// <summary>
        /// Event handler for when the Difficulty flag changes.
        /// </summary>
        void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode a message box is shown and the difficulty is left unchanged.
            if (Guide.IsTrialMode)
            {
                this.ScreenManager.AddScreen(new NewMessageBoxScreen(
                "This option cannot be\nchanged in trial mode.",
                "ok", null, true, false), null);
                return;
            }

            (ScreenManager.Game as Game1).Options.CycleDifficulty();
        }

        /// <summary>
        /// Event handler for when the Share Powerups menu entry is selected.
        /// </summary>
        void SharePowerupsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode this option shows the shared option-trial message and returns without
            // changing the setting. The powerups and voice handlers follow the same rule.
            if (Guide.IsTrialMode)
            {
                TrialMessages.ShowOptionTrialMessage(this.ScreenManager);
                return;
            }

            (ScreenManager.Game as Game1).Options.CycleSharePowerupsValue();
        }

        /// <summary>
        /// PowerupsEntrySelected
        /// </summary>
        void PowerupsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                TrialMessages.ShowOptionTrialMessage(this.ScreenManager);
                return;
            }

            (ScreenManager.Game as Game1).Options.CyclePowerupsValue();
        }

        /// <summary>
        /// Toggle voice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VoiceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                TrialMessages.ShowOptionTrialMessage(this.ScreenManager);
                return;
            }

            (ScreenManager.Game as Game1).Options.CycleVoiceValue();
        }

        /// <summary>
        /// Event handler for when the Music menu entry is selected.
        /// </summary>
        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).Options.CycleMusicValue();
            // The new music state is read after it has been toggled. Turning music off stops both
            // the gameplay and menu tracks; turning it on restarts only the menu track, since this
            // screen is part of the menus.
            if (!(ScreenManager.Game as Game1).Options.IsMusicOn)
            {
                (ScreenManager.Game as Game1).SoundManager.StopGameplayMusic();
                (ScreenManager.Game as Game1).SoundManager.StopMenuMusic();
            }
            else
            {
                (ScreenManager.Game as Game1).SoundManager.StartMenuMusic();
            }
        }

        /// <summary>
        /// Sound FX and alien toggles have no trial-mode check and cause no immediate audio change.
        /// </summary>
        void SoundFXMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).Options.CycleSoundFxValue();
        }

        void AlienMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).Options.CycleAlienValue();
        }

        /// <summary>
        /// Each selection reduces ClientPercent by 1 and wraps to 10 once it reaches 0 or below.
        /// For example, 2 → 1 → 0 → 10 → 9.
        /// </summary>
        void ScreenSizeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Game1 game = ScreenManager.Game as Game1;

            if (game.ClientPercent > 0.0f)
                game.ClientPercent -= 1.0f;
            else
                game.ClientPercent = 10.0f;

            // The outline is rebuilt from the updated client offsets so that it matches the new
            // screen size.
            screenSizeRect.CreateSquare(
                new Vector2(clientRect.X + game.ClientLeftOffset, clientRect.Y + game.ClientTopOffset),
                new Vector2(clientRect.Right - game.ClientLeftOffset, clientRect.Bottom - game.ClientTopOffset));

        }

        /// <summary>
        /// The outline is shown only while this entry has focus; losing focus hides it again.
        /// </summary>
        void ScreenSizeMenuEntryGotFocus(object sender, PlayerIndexEventArgs e)
        {
            bDrawScreenRect = true;
        }

        void ScreenSizeMenuEntryLostFocus(object sender, PlayerIndexEventArgs e)
        {
            bDrawScreenRect = false;
        }

        /// <summary>
        /// Allow users to save options
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SaveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Game1 game = (ScreenManager.Game as Game1);

            // In trial mode nothing is written to storage, and the screen stays open after the
            // trial message.
            if (Guide.IsTrialMode)
            {
                TrialMessages.ShowSaveOptionsTrialMessage(this.ScreenManager);
                return;
            }

            // The options are written to the game's save device, then the screen closes.
            game.Options.SaveOptions(game.SaveDevice);
            ExitScreen();
        }

        /// <summary>
        /// When the user cancels the options menu, leave the screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cancelling only closes this screen; it does not save anything.
            ExitScreen();
        }

        /// <summary>
        /// This handler closes the whole game, not just this screen.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
