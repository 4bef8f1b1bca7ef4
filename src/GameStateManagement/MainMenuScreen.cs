/*
 * Runs the title lobby, where up to four gamepads join, mark themselves ready or leave, and where
 * the game type and difficulty are cycled before play. The per-pad joined, ready and name fields
 * are the shared state: HandleInput changes them through HandlePlayerJoinedOrReady and
 * HandlePlayerLeave, the gamer sign-in events rewrite names and pictures, and Draw reads them to
 * choose each pad's prompt. LoadContent fixes most layout positions once, while Update recomputes
 * the game type and difficulty line each frame and drives the button pulse, background, stars,
 * sprites and delayed menu music. When a press leaves at least one pad joined and every joined pad
 * ready, StartGame resets the game state, adds the ready pads, detaches the sign-in handlers and
 * loads the gameplay screen, unless a trial prompt returns first.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using IxsaNia;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Layout of the 2x2 player grid in client-rectangle pixels: the first column starts 40
        /// right of the client left edge, the first row 100 below its top, the second row a
        /// measured name height plus 80 below the first, and each pad's sprite 280 right and 10
        /// down from its prompt button.
        /// </summary>
        private const int leftPlayerOffset = 40;
        private const int topPlayerOffset = 100;
        private const int playerYPad = 80;
        private const int spriteXOffset = 280;
        private const int spriteYOffset = 10;
        /// <summary>
        /// Distance from the client top to the game type line; Update turns it into gameTypePos1.Y,
        /// which DrawMenuOptions uses as the starting line for the two menu entries.
        /// </summary>
        private const float GameTypePosYOffset = 440;
        /// <summary>
        /// Prompt labels drawn beside each pad's button: JOIN beside the A image while not joined,
        /// READY beside the pulsing Start image while joined, and LEAVE beside the Back image once
        /// ready.
        /// </summary>
        private const string strJoin = "= JOIN";
        private const string strReady = "= READY";
        private const string strLeave = "= LEAVE";
        private const string strOptions = "OPTIONS";
        private const string strHighScore = "HIGH SCORES";
        private const string strQuitGame = "QUIT";
        private const string strGameType = "GAME TYPE: ";
        private const string strDifficulty = "GAME DIFFICULTY: ";
        /// <summary>
        /// Scale applied to every controller button texture, so a 64 pixel image is drawn 41.6
        /// pixels wide; the shoulder images around the selected menu entry use the smaller
        /// bumperScale.
        /// </summary>
        private const float buttonScale = 0.65f;
        private const float bumperScale = 0.4f;
        /// <summary>
        /// A gamer picture is drawn at half size, 6 pixels below the name row, and the name is
        /// pushed right by the picture's scaled width so the two sit side by side.
        /// </summary>
        private const float gamerPicYOffset = 6f;
        private const float scaleGamerPic = 0.5f;
        /// <summary>
        /// Counts down in Update until it reaches zero, then isMusicStarted latches true and the
        /// menu music is started once.
        /// </summary>
        float startMusicTimer = 0.5f;
        bool isMusicStarted = false;

        /// <summary>
        /// Shoulder images drawn either side of the selected menu entry in DrawMenuOptions.
        /// </summary>
        Texture2D leftBumper;
        Texture2D rightBumper;

        SpriteFont titleFont;
        SpriteFont playerFont;
        SpriteFont menuItemFontSelected;
        SpriteFont joinReadyFont;
        SpriteFont buttonFont;
        SpriteFont redFont;
        SpriteFont blueFont;

        /// <summary>
        /// Client area from GameLevelManager; the player grid, the bottom button row, the stars and
        /// the game type line are all placed relative to it rather than to the raw viewport.
        /// </summary>
        Rectangle clientRect;

        Vector2 titlePos;
        Vector2 player1Pos;
        Vector2 player2Pos;
        Vector2 player3Pos;
        Vector2 player4Pos;
        /// <summary>
        /// Recomputed in Update from the current game type and difficulty strings, since their
        /// widths change when the values are cycled.
        /// </summary>
        Vector2 gameTypePos1;
        Vector2 gameTypePos2;
        Vector2 diffPos1;
        Vector2 diffPos2;

        Vector2 startButton1Pos;
        Vector2 startButton2Pos;
        Vector2 startButton3Pos;
        Vector2 startButton4Pos;
        Vector2 joinReady1Pos;
        Vector2 joinReady2Pos;
        Vector2 joinReady3Pos;
        Vector2 joinReady4Pos;
        Vector2 bButtonPos;
        Vector2 bMessagePos;
        Vector2 xButtonPos;
        Vector2 yButtonPos;
        Vector2 xMessagePos;
        Vector2 yMessagePos;
        Vector2 sprite1Pos;
        Vector2 sprite2Pos;
        Vector2 sprite3Pos;
        Vector2 sprite4Pos;

        /// <summary>
        /// Pulse state for the Start button: currentScale moves from 1.0 to 1.15 over 0.25 seconds
        /// and back, and Draw multiplies buttonScale by it.
        /// </summary>
        float growZoomTime = 0.25f;
        float growZoomTimeElapsed = 0f;
        float growStartZoom = 1.0f;
        float growEndZoom = 1.15f;
        float currentScale = 1.0f;
        bool isGrowing = true;

        /// <summary>
        /// Lobby state per pad. Ready is set only on a pad that is already joined, and leaving
        /// clears both flags, so in this screen's own flow ready implies joined.
        /// </summary>
        bool isPlayer1Joined, isPlayer2Joined, isPlayer3Joined, isPlayer4Joined;
        bool isPlayer1Ready, isPlayer2Ready, isPlayer3Ready, isPlayer4Ready;

        string player1Name = "Player1";
        string player2Name = "Player2";
        string player3Name = "Player3";
        string player4Name = "Player4";
        bool isPlayer1SignedIn;
        bool isPlayer2SignedIn;
        bool isPlayer3SignedIn;
        bool isPlayer4SignedIn;

        Texture2D startButton;
        Texture2D backButton;
        Texture2D aButton;
        Texture2D xButton;
        Texture2D yButton;
        Texture2D bButton;

        /// <summary>
        /// Indexed through the Players index constants; the loops over 0..3 in LoadContent, Update
        /// and Draw rely on those constants being 0 to 3.
        /// </summary>
        Texture2D[] playerTextures = new Texture2D[4];
        AutomatedSprite[] playerSprites = new AutomatedSprite[4];

        ScrollingBackground scrollingBackground;
        TwinklingStars twinklingStars;

        /// <summary>
        /// Built in the constructor with name and value callbacks, so the text they show follows
        /// the current options without being rebuilt.
        /// </summary>
        MenuEntryInvaders gameTypeMenuEntry;
        MenuEntryInvaders difficultyMenuEntry;
        /// <summary>
        /// Set by DrawMenuOptions to the highlighted entry while the screen is active; HandleInput
        /// compares it with gameTypeMenuEntry to decide which option a left or right press cycles,
        /// and while it is still null the press goes to difficulty.
        /// </summary>
        MenuEntryInvaders currentSelected;

        /// <summary>
        /// Holds the controller rumbles started when a pad joins; updated in Update and stopped in
        /// StartGame before gameplay loads.
        /// </summary>
        Rumblers rumblers = new Rumblers();

        /// <summary>
        /// Trial mode latches: the first trial attempt to start Blaster or SkillShot shows a
        /// purchase message and returns, and a later attempt goes ahead because the flag is then
        /// set.
        /// </summary>
        bool bBlasterPurchaseScreenShown;
        bool bSkillPurchaseScreenShown;

        /// <summary>
        /// Fixed name callback for the game type entry; the value part comes from
        /// GetGameTypeValueString.
        /// </summary>
        string GetGameTypeNameString()
        {
            return "Game Type:";
        }

        /// <summary>
        /// Value string callback for menu entry
        /// </summary>
        /// <returns></returns>
        string GetGameTypeValueString()
        {
            // Value callback for the game type entry, read back from the gameplay state manager
            // each time the entry asks, so a cycle shows up on the next draw.
            return (ScreenManager.Game as Game1).GameplayStateManager.GetCurrentGameTypeString();
        }

        /// <summary>
        /// Name string callback for menu entry
        /// </summary>
        /// <returns></returns>
        string GetGameDifficultyNameString()
        {
            return "Difficulty:";
        }

        /// <summary>
        /// Value string callback for menu entry
        /// </summary>
        /// <returns></returns>
        string GetGameDifficultyValueString()
        {
            return (ScreenManager.Game as Game1).GameplayStateManager.GetCurrentDifficultyString();
        }

        /// <summary>
        /// Called for a left or right press while the game type entry is highlighted; plays the
        /// option sound and then steps the game type one way through Options.
        /// </summary>
        void OnGameTypeMenuEntrySelected(bool left)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayMenuSelectedOptionSound();
            // True comes from the IsHighScoresLeft branch of HandleInput and false from
            // IsHighScoresRight.
            if (left)
                (ScreenManager.Game as Game1).Options.CycleGameTypeLeft();
            else
                (ScreenManager.Game as Game1).Options.CycleGameTypeRight();
        }

        /// <summary>
        /// Same left or right handling for the difficulty entry, except that trial mode blocks it
        /// entirely.
        /// </summary>
        void OnDifficultyMenuEntrySelected(bool left)
        {
            // In trial mode the option message is shown and neither the sound nor the cycle
            // happens, so difficulty stays where it is.
            if (Guide.IsTrialMode)
            {
                TrialMessages.ShowOptionTrialMessage(ScreenManager);
                return;
            }

            (ScreenManager.Game as Game1).SoundManager.PlayMenuSelectedOptionSound();
            if (left)
                (ScreenManager.Game as Game1).Options.CycleDifficultyLeft();
            else
                (ScreenManager.Game as Game1).Options.CycleDifficultyRight();
        }

        /// <summary>
        /// Advances the Start button pulse by one frame. Example: 0.125 seconds into a growing
        /// phase gives Lerp(1.0, 1.15, 0.5) = 1.075, and Draw then scales the button by 0.65 *
        /// 1.075.
        /// </summary>
        private void GrowShrinkButton(GameTime gameTime)
        {
            // Frame time in seconds, so the pulse speed does not depend on frame rate.
            float fElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            growZoomTimeElapsed += fElapsed;
            // At the end of a 0.25 second phase the timer restarts from zero and the direction
            // flips; the overshoot past 0.25 is dropped, so a phase lasts at least 0.25 seconds
            // and slightly more at low frame rates.
            if (growZoomTimeElapsed >= growZoomTime)
            {
                growZoomTimeElapsed = 0;
                isGrowing = !isGrowing;
            }

            // Divides the elapsed time by the phase length to get a 0 to 1 fraction, running
            // forwards while growing and backwards while shrinking.
            if (isGrowing)
                currentScale = MathHelper.Lerp(growStartZoom, growEndZoom, growZoomTimeElapsed / growZoomTime);
            else
                currentScale = MathHelper.Lerp(growEndZoom, growStartZoom, growZoomTimeElapsed / growZoomTime);
        }

        /// <summary>
        /// Sets up the lobby state and the two option entries; the sign-in event handlers are
        /// attached here and stay attached until StartGame removes them before loading gameplay.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Join/ready flags start empty; names and sign-in state come from the gamers already
            // signed in, and later from sign-in events.
            skipSelect = true;
            // No pad starts joined or ready; the signed-in flags are then set again by
            // GetPlayerNames for pads that already have a gamer.
            isPlayer1Joined = isPlayer2Joined = isPlayer3Joined = isPlayer4Joined = false;
            isPlayer1SignedIn = isPlayer2SignedIn = isPlayer3SignedIn = isPlayer4SignedIn = false;
            isPlayer1Ready = isPlayer2Ready = isPlayer3Ready = isPlayer4Ready = false;
            // These are static events, so they keep this screen reachable and its handlers running
            // while the subscriptions are in place.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(HandlePlayerSignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(HandlePlayerSignedOut);
            // Replaces the default names with the gamertags of pads already signed in; later
            // changes arrive through the sign-in and sign-out handlers.
            GetPlayerNames(out player1Name, out player2Name, out player3Name, out player4Name);

            // Added in this order, so menu entry 0 is game type and entry 1 is difficulty for the
            // base class selection index.
            gameTypeMenuEntry = new MenuEntryInvaders(GetGameTypeNameString, GetGameTypeValueString);

            difficultyMenuEntry = new MenuEntryInvaders(GetGameDifficultyNameString, GetGameDifficultyValueString);

            MenuEntries.Add(gameTypeMenuEntry);
            MenuEntries.Add(difficultyMenuEntry);
        }

        /// <summary>
        /// Loads fonts, button images and player sprites, then works out the fixed positions of the
        /// title, the 2x2 player grid and the bottom button row from the viewport and client
        /// rectangle.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            leftBumper = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerLeftShoulder");
            rightBumper = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerRightShoulder");

            titleFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontOrange64");
            // Spacing is changed on the loaded font object itself; ContentManager caches assets by
            // name, so playerFont and buttonFont are the same FontYellow38 object, and others
            // loading that asset through the same ContentManager get the changed spacing too.
            titleFont.Spacing = -8;
            playerFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontYellow38");
            playerFont.Spacing = -8;
            buttonFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontYellow38");
            buttonFont.Spacing = -8;
            redFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontRed38");
            redFont.Spacing = -8;
            blueFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\Fontblue38");
            blueFont.Spacing = -8;
            joinReadyFont = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontOrange24");
            joinReadyFont.Spacing = -8;

            startButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerStart");
            backButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerBack");
            xButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonX");
            yButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonY");
            bButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonB");
            aButton = ScreenManager.Game.Content.Load<Texture2D>("images\\xboxControllerButtonA");

            menuItemFontSelected = ScreenManager.Game.Content.Load<SpriteFont>("fonts\\FontYellow24");

            // One texture per pad, stored by the Players index constants and handed to the
            // matching sprite below.
            playerTextures[Players.Player1Index] = ScreenManager.Game.Content.Load<Texture2D>("images\\player1");
            playerTextures[Players.Player2Index] = ScreenManager.Game.Content.Load<Texture2D>("images\\player2");
            playerTextures[Players.Player3Index] = ScreenManager.Game.Content.Load<Texture2D>("images\\player3");
            playerTextures[Players.Player4Index] = ScreenManager.Game.Content.Load<Texture2D>("images\\player4");

            // Creates each sprite well off screen; the real positions are assigned in the layout
            // code further down, before anything is drawn.
            for (int i = 0; i < 4; i++)
            {
                playerSprites[i] = new AutomatedSprite(
                    playerTextures[i],
                    new Vector2(-10000, -1000),
                    new Point(Players.PlayerWidth, Players.PlayerHeight),
                    0,
                    new Point(0, 0),
                    new Point(Players.PlayerColumns, Players.PlayerRows),
                    Vector2.Zero,
                    32,
                    null,
                    0);
            }

            // Client rectangle fetched before the layout so every position below can be offset
            // from its edges.
            clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);

            // Get the sizes / positions of all the strings
            Vector2 viewportSize = new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width, ScreenManager.Game.GraphicsDevice.Viewport.Height);

            // The Title
            titlePos.X = (viewportSize.X - titleFont.MeasureString(GetTitle()).X) / 2;
            // The title X set on the previous line centers the title on the full viewport width,
            // while its Y is 20 below the client top.
            titlePos.Y = clientRect.Top + 20;

            // The Player positions

            Vector2 player1Size = playerFont.MeasureString(player1Name);

            // Half the client width is the offset to the second column. Example: a client
            // rectangle at left 0 and width 1280 puts the columns at X 40 and 680.
            int basePlayerPosX = clientRect.Width / 2;
            int playerPosY = clientRect.Top + topPlayerOffset;
            int playerPosX = clientRect.Left + leftPlayerOffset;

            player1Pos.X = playerPosX;
            player1Pos.Y = playerPosY;
            startButton1Pos.X = playerPosX;
            // All four prompt rows use the height of player1Name as measured here at load time,
            // whatever names the other pads have or later get.
            startButton1Pos.Y = playerPosY + (int)player1Size.Y;
            // The prompt text begins 2 pixels after the scaled Start button width and 20 pixels
            // lower; Start's width is used for all three button states.
            joinReady1Pos.X = startButton1Pos.X + (startButton.Width * buttonScale) + 2;
            joinReady1Pos.Y = startButton1Pos.Y + 20;
            // The pad's sprite, drawn only while joined, sits 280 right and 10 down from its
            // button.
            sprite1Pos.X = startButton1Pos.X + spriteXOffset;
            sprite1Pos.Y = startButton1Pos.Y + spriteYOffset;
            playerSprites[0].Position = sprite1Pos;

            // Player 2 reuses row one and is moved right by half the client width.
            playerPosX += basePlayerPosX;
            player2Pos.X = playerPosX;
            player2Pos.Y = playerPosY;
            startButton2Pos.X = playerPosX;
            startButton2Pos.Y = playerPosY + (int)player1Size.Y;
            joinReady2Pos.X = startButton2Pos.X + (startButton.Width * buttonScale) + 2;
            joinReady2Pos.Y = startButton2Pos.Y + 20;
            sprite2Pos.X = startButton2Pos.X + spriteXOffset;
            sprite2Pos.Y = startButton2Pos.Y + spriteYOffset;
            playerSprites[1].Position = sprite2Pos;

            // Back to the first column for the second row.
            playerPosX = clientRect.Left + leftPlayerOffset;
            // The second row starts one name height plus 80 pixels below the first.
            playerPosY += (int)player1Size.Y + playerYPad;

            player3Pos.X = playerPosX;
            player3Pos.Y = playerPosY;
            startButton3Pos.X = playerPosX;
            startButton3Pos.Y = playerPosY + (int)player1Size.Y;
            joinReady3Pos.X = startButton3Pos.X + (startButton.Width * buttonScale) + 2;
            joinReady3Pos.Y = startButton3Pos.Y + 20;
            sprite3Pos.X = startButton3Pos.X + spriteXOffset;
            sprite3Pos.Y = startButton3Pos.Y + spriteYOffset;
            playerSprites[2].Position = sprite3Pos;

            playerPosX += basePlayerPosX;
            player4Pos.X = playerPosX;
            player4Pos.Y = playerPosY;
            startButton4Pos.X = playerPosX;
            startButton4Pos.Y = playerPosY + (int)player1Size.Y;
            joinReady4Pos.X = startButton4Pos.X + (startButton.Width * buttonScale) + 2;
            joinReady4Pos.Y = startButton4Pos.Y + 20;
            sprite4Pos.X = startButton4Pos.X + spriteXOffset;
            sprite4Pos.Y = startButton4Pos.Y + spriteYOffset;
            playerSprites[3].Position = sprite4Pos;

            // Options / High Score labels

            yButtonPos.X = clientRect.Left + 20;
            // The bottom row's buttons share one top edge, 20 pixels plus the scaled X image
            // height above the client bottom, and their labels are 10 pixels lower; the high
            // scores pair is anchored 20 from the client left.
            yButtonPos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 20;
            yMessagePos.X = clientRect.Left + 30 + (xButton.Width * buttonScale);
            yMessagePos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 10;

            // The options pair is centered as a unit. Example: a 1280 viewport, a 41.6 pixel
            // button and 200 pixel text give (1280 - 41.6 - 200) / 2 + 10 = 529.2, with the label
            // 10 pixels after the button.
            Vector2 fontSize = buttonFont.MeasureString(strOptions);
            xButtonPos.X = ((viewportSize.X - (yButton.Width * buttonScale) - fontSize.X) / 2) + 10;
            xButtonPos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 20;
            xMessagePos.X = xButtonPos.X + (yButton.Width * buttonScale) + 10;
            xMessagePos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 10;

            fontSize = buttonFont.MeasureString(strQuitGame);
            // The quit pair is right aligned: the label starts at button X plus button width plus
            // 10, which works out to clientRect.Right minus the text width, so the text ends on
            // the client right edge.
            bButtonPos.X = clientRect.Right - fontSize.X - (bButton.Width * buttonScale) - 10;
            bButtonPos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 20;
            bMessagePos.X = bButtonPos.X + (bButton.Width * buttonScale) + 10;
            bMessagePos.Y = clientRect.Top + clientRect.Height - (xButton.Height * buttonScale) - 10;

            // Starfield background.
            scrollingBackground = new ScrollingBackground(ScreenManager.Game.Content, "images\\starbackground1", "images\\starparallaxbackground1",
                (ScreenManager.Game as Game1).ViewportWidth,
                (ScreenManager.Game as Game1).ViewportHeight,
                false);
            // Only the base star layer is drawn, scrolling at the speed set on the next line.
            scrollingBackground.DrawParallax = false;
            scrollingBackground.BackgroundScrollSpeed = -100f;

            clientRect = GameLevelManager.GetClientRect(ScreenManager.Game);
            // The twinkling stars are confined to the client rectangle; their settings are
            // assigned before their LoadContent call.
            twinklingStars = new TwinklingStars(clientRect, ScreenManager.Game, null);
            twinklingStars.MaxStars = 480;
            twinklingStars.StarCreateProbability = 300;
            twinklingStars.LoadContent();
        }

        /// <summary>
        /// Fills the four names for the constructor and marks the signed-in flags as a side effect;
        /// it never clears a flag, so a pad without a gamer keeps whatever flag it had.
        /// </summary>
        void GetPlayerNames(out string player1, out string player2, out string player3, out string player4)
        {
            // Defaults are assigned first so every out parameter has a value even when no gamer is
            // signed in on that pad.
            player1 = "Player1";
            player2 = "Player2";
            player3 = "Player3";
            player4 = "Player4";
            // A pad with a signed-in gamer gets its gamertag in place of the default.
            if (Gamer.SignedInGamers[PlayerIndex.One] != null)
            {
                player1 = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
                isPlayer1SignedIn = true;
            }
            if (Gamer.SignedInGamers[PlayerIndex.Two] != null)
            {
                player2 = Gamer.SignedInGamers[PlayerIndex.Two].Gamertag;
                isPlayer2SignedIn = true;
            }
            if (Gamer.SignedInGamers[PlayerIndex.Three] != null)
            {
                player3 = Gamer.SignedInGamers[PlayerIndex.Three].Gamertag;
                isPlayer3SignedIn = true;
            }
            if (Gamer.SignedInGamers[PlayerIndex.Four] != null)
            {
                player4 = Gamer.SignedInGamers[PlayerIndex.Four].Gamertag;
                isPlayer4SignedIn = true;
            }
        }

        string GetTitle()
        {
            return "Krazy Alienz";
        }

        /// <summary>
        /// Pauses every sound and pushes the insert-controller screen on top of this one for the
        /// given pad.
        /// </summary>
        void PauseUntilControllerPluggedIn(int playerIndex)
        {
            (ScreenManager.Game as Game1).SoundManager.PauseAllSounds();

            var cScreen = new NewInsertControllerScreen();
            cScreen.PlayerIndex = playerIndex;
            // The shown name comes from the Players object, not from this screen's name fields,
            // and has a leading space added.
            cScreen.PlayerName = " " + (ScreenManager.Game as Game1).Players.GetPlayerNameForIndex(playerIndex);

            // A null controlling player is passed for the pushed screen.
            this.ScreenManager.AddScreen(cScreen, null);            
        }

        /// <summary>
        /// Maps an integer pad index to its joined flag through the Players constants; any other
        /// value counts as not joined.
        /// </summary>
        bool IsPlayerJoined(int playerIndex)
        {
            switch (playerIndex)
            {
                case Players.Player1Index:
                    return isPlayer1Joined;

                case Players.Player2Index:
                    return isPlayer2Joined;

                case Players.Player3Index:
                    return isPlayer3Joined;

                case Players.Player4Index:
                    return isPlayer4Joined;
            }

            return false;
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input waits for file handling too, as Draw and Update do: until then Options and
            // HighScores are null, and the menu sounds and the options and high score screens
            // read them.
            if (!(ScreenManager.Game as Game1).isFileHandlingInitialised)
                return;

            // Look for any idle controllers, and use them if we find one.
            ControllingPlayer = null;

            // The base menu input runs first, with ControllingPlayer cleared so no single pad is
            // the controller.
            base.HandleInput(input);
            PlayerIndex playerIndex;

            // Left is tested before right in an else-if, so when both are pressed in one frame
            // only the left step happens.
            if (input.IsHighScoresLeft(null, out playerIndex))
            {
                // The highlighted entry picks the option to cycle; anything other than the game
                // type entry, including a null currentSelected before the first draw, changes
                // difficulty.
                if (gameTypeMenuEntry == currentSelected)
                    OnGameTypeMenuEntrySelected(true);
                else
                    OnDifficultyMenuEntrySelected(true);
            }
            else if (input.IsHighScoresRight(null, out playerIndex))
            {
                if (gameTypeMenuEntry == currentSelected)
                    OnGameTypeMenuEntrySelected(false);
                else
                    OnDifficultyMenuEntrySelected(false);
            }

            // If any of our active players have had their controller disconnected,
            // prompt to plug it in.
            //
            for (int i = 0; i < 4; i++)
            {
                // A joined pad whose controller was connected before and is now disconnected gets
                // the insert-controller screen; a pad that never joined is ignored.
                switch (i)
                {
                    case Players.Player1Index:
                        if (isPlayer1Joined && input.GamePadWasConnected[i] &&
                            !input.CurrentGamePadStates[i].IsConnected)
                        {
                            PauseUntilControllerPluggedIn(i);
                        }
                        break;
                    case Players.Player2Index:
                        if (isPlayer2Joined && input.GamePadWasConnected[i] &&
                            !input.CurrentGamePadStates[i].IsConnected)
                        {
                            PauseUntilControllerPluggedIn(i);
                        }
                        break;
                    case Players.Player3Index:
                        if (isPlayer3Joined && input.GamePadWasConnected[i] &&
                            !input.CurrentGamePadStates[i].IsConnected)
                        {
                            PauseUntilControllerPluggedIn(i);
                        }
                        break;
                    case Players.Player4Index:
                        if (isPlayer4Joined && input.GamePadWasConnected[i] &&
                            !input.CurrentGamePadStates[i].IsConnected)
                        {
                            PauseUntilControllerPluggedIn(i);
                        }
                        break;
                }
            }

            // Look for any active player presses to join the game.
            //
            bool played = false;
            // Join, ready and leave form one else-if chain, so one of them at most is handled per
            // frame; a join press on an already joined pad fails the first test and falls through
            // to the start test.
            if (input.IsJoinGame(null, out playerIndex) && !IsPlayerJoined((int)playerIndex))
            {
                HandlePlayerJoinedOrReady(playerIndex, true);
            }
            else if (input.IsStartNewGame(null, out playerIndex))
            {
                // A start press moves a joined, unready pad to ready; the method ignores it on
                // unjoined or already ready pads.
                HandlePlayerJoinedOrReady(playerIndex, false);
            }
            else if (input.IsLeaveGameSession(null, out playerIndex))
            {
                // Reports whether a joined or ready pad really left, which decides whether the
                // quit check below runs this frame.
                played = HandlePlayerLeave(playerIndex);
            }

            // When a press this frame did remove a player, the quit check is skipped so that press
            // cannot also open the quit prompt.
            if (!played)
            {
                if (input.IsQuitGame(null, out playerIndex))
                {
                    HandleQuitGame(playerIndex);
                    // Returning here keeps a quit press from also opening the high scores or
                    // options screens in the same frame.
                    return;
                }
            }

            // The high scores screen is pushed for the pad that pressed, with its sound; the
            // return keeps options from opening in the same frame.
            if (input.IsShowHighScores(null, out playerIndex))
            {
                (ScreenManager.Game as Game1).SoundManager.PlayShowHighScoresSound();

                ScreenManager.AddScreen(new HighScoresScreen(), playerIndex);

                return; 
            }

            if (input.IsShowOptions(null, out playerIndex))
            {
                (ScreenManager.Game as Game1).SoundManager.PlayShowOptionsSound();

                ScreenManager.AddScreen(new OptionsScreen(), playerIndex);

                return; 
            }
        }

        /// <summary>
        /// Pushes a confirmation box for the pressing pad; accepting it exits the game, and nothing
        /// is attached for declining, so the menu simply stays.
        /// </summary>
        private void HandleQuitGame(PlayerIndex playerIndex)
        {
            var confirmExitMessageBox = new NewMessageBoxScreen("QUIT GAME?");
            // The handler plays the accept sound and then calls Game.Exit.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Clears the pad's ready and joined flags and stops its vibration even if it was not in
        /// the lobby; it returns true only when the pad had been joined or ready, which is also
        /// when the leave sound plays.
        /// </summary>
        private bool HandlePlayerLeave(PlayerIndex playerIndex)
        {
            Game1 game = (ScreenManager.Game as Game1);
            bool played = false;

            // Example: pad Two joined and ready presses leave, so the sound plays, both flags go
            // false, its vibration is set to zero and true is returned.
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    if (isPlayer1Joined || isPlayer1Ready)
                    {
                        game.SoundManager.PlayPlayerLeftSound();
                        played = true;
                    }
                    isPlayer1Ready = false;
                    isPlayer1Joined = false;
                    GamePad.SetVibration(PlayerIndex.One, 0, 0);
                    break;
                case PlayerIndex.Two:
                    if (isPlayer2Joined || isPlayer2Ready)
                    {
                        game.SoundManager.PlayPlayerLeftSound();
                        played = true;
                    }
                    isPlayer2Ready = false;
                    isPlayer2Joined = false;
                    GamePad.SetVibration(PlayerIndex.Two, 0, 0);
                    break;
                case PlayerIndex.Three:
                    if (isPlayer3Joined || isPlayer3Ready)
                    {
                        game.SoundManager.PlayPlayerLeftSound();
                        played = true;
                    }
                    isPlayer3Ready = false;
                    isPlayer3Joined = false;
                    GamePad.SetVibration(PlayerIndex.Three, 0, 0);
                    break;
                case PlayerIndex.Four:
                    if (isPlayer4Joined || isPlayer4Ready)
                    {
                        game.SoundManager.PlayPlayerLeftSound();
                        played = true;
                    }
                    isPlayer4Ready = false;
                    isPlayer4Joined = false;
                    GamePad.SetVibration(PlayerIndex.Four, 0, 0);
                    break;
            }

            // Leaving can make the remaining joined players all ready, e.g. two joined, one ready,
            // the unready one leaves, which starts the game at once. The first remaining ready
            // player is passed as the controlling index.
            if (CheckAllJoinedPlayersReady())
                StartGame(isPlayer1Ready ? PlayerIndex.One : isPlayer2Ready ? PlayerIndex.Two :
                    isPlayer3Ready ? PlayerIndex.Three : PlayerIndex.Four);

            return played;
        }

        /// <summary>
        /// Moves a pad one step through the lobby: a join press on an unjoined pad joins it with a
        /// rumble and sound, a start press on a joined unready pad readies it, and any other
        /// combination leaves the state unchanged before the start check at the end.
        /// </summary>
        private void HandlePlayerJoinedOrReady(PlayerIndex playerIndex, bool isJoinButton)
        {
            Game1 game = (ScreenManager.Game as Game1);

            switch (playerIndex)
            {
                case PlayerIndex.One:
                    // The join branch for pad One; the other three pads repeat it with their own
                    // flags.
                    if (!isPlayer1Joined && isJoinButton)
                    {

                        // In trial mode a third join is refused. Example: with 0 or 1 pads joined
                        // the count is not above 1 and the join goes ahead, but with 2 joined the
                        // trial message is shown and the method returns before the start check.
                        if (Guide.IsTrialMode && GetNumPlayersjoined() > 1)
                        {
                            TrialMessages.ShowPlayerLimitsTrialMessage(ScreenManager);
                            return;
                        }

                        isPlayer1Joined = true;
                        rumblers.AddRumblePlayerJoinGame(PlayerIndex.One);
                        game.SoundManager.PlayPlayerJoinedSound();
                    }
                    else if (isPlayer1Joined && !isPlayer1Ready && !isJoinButton)
                    {
                        // Readying plays the ready sound; the start check below then decides
                        // whether this was the last joined pad to become ready.
                        isPlayer1Ready = true;
                        game.SoundManager.PlayPlayerReadySound();
                    }
                    break;
                case PlayerIndex.Two:
                    if (!isPlayer2Joined && isJoinButton)
                    {

                        if (Guide.IsTrialMode && GetNumPlayersjoined() > 1)
                        {
                            TrialMessages.ShowPlayerLimitsTrialMessage(ScreenManager);
                            return;
                        }

                        isPlayer2Joined = true;
                        rumblers.AddRumblePlayerJoinGame(PlayerIndex.Two);
                        game.SoundManager.PlayPlayerJoinedSound();
                    }
                    else if (isPlayer2Joined && !isPlayer2Ready && !isJoinButton)
                    {
                        isPlayer2Ready = true;
                        game.SoundManager.PlayPlayerReadySound();
                    }
                    break;
                case PlayerIndex.Three:
                    if (!isPlayer3Joined && isJoinButton)
                    {

                        if (Guide.IsTrialMode && GetNumPlayersjoined() > 1)
                        {
                            TrialMessages.ShowPlayerLimitsTrialMessage(ScreenManager);
                            return;
                        }

                        isPlayer3Joined = true;
                        rumblers.AddRumblePlayerJoinGame(PlayerIndex.Three);
                        game.SoundManager.PlayPlayerJoinedSound();
                    }
                    else if (isPlayer3Joined && !isPlayer3Ready && !isJoinButton)
                    {
                        isPlayer3Ready = true;
                        game.SoundManager.PlayPlayerReadySound();
                    }
                    break;
                case PlayerIndex.Four:
                    if (!isPlayer4Joined && isJoinButton)
                    {
                        if (Guide.IsTrialMode && GetNumPlayersjoined() > 1)
                        {
                            TrialMessages.ShowPlayerLimitsTrialMessage(ScreenManager);
                            return;
                        }

                        isPlayer4Joined = true;
                        rumblers.AddRumblePlayerJoinGame(PlayerIndex.Four);
                        game.SoundManager.PlayPlayerJoinedSound();
                    }
                    else if (isPlayer4Joined && !isPlayer4Ready && !isJoinButton)
                    {
                        isPlayer4Ready = true;
                        game.SoundManager.PlayPlayerReadySound();
                    }
                    break;
            }

            // When every joined pad is ready, the game starts with the pad that pressed as
            // controlling player; after a join this is false because the new pad is not yet ready.
            if (CheckAllJoinedPlayersReady())
                StartGame(playerIndex);
        }

        /// <summary>
        /// True when at least one pad is joined; the non-short-circuit OR on bools gives the same
        /// result as ||.
        /// </summary>
        bool CheckAtLeastOnePlayerJoined()
        {
            return isPlayer1Joined | isPlayer2Joined | isPlayer3Joined | isPlayer4Joined;
        }

        /// <summary>
        /// Counts joined pads from 0 to 4; the trial join limit in HandlePlayerJoinedOrReady
        /// compares it with 1.
        /// </summary>
        int GetNumPlayersjoined()
        {
            int numjoined= 0;

            if (isPlayer1Joined) 
                numjoined++;

            if (isPlayer2Joined) 
                numjoined++;

            if (isPlayer3Joined) 
                numjoined++;

            if (isPlayer4Joined) 
                numjoined++;

            return numjoined;
        }

        /// <summary>
        /// A pad counts as ready when it is not joined, or when it is both joined and ready.
        /// Example: One joined and ready with Two joined and not ready gives false; once Two
        /// leaves, all four slots pass and the result is true.
        /// </summary>
        bool CheckAllJoinedPlayersReady()
        {
            bool player1Ready, player2Ready, player3Ready, player4Ready;

            if (isPlayer1Joined && isPlayer1Ready)
                player1Ready = true;
            else if (isPlayer1Joined)
                player1Ready = false;
            else
                player1Ready = true;

            if (isPlayer2Joined && isPlayer2Ready)
                player2Ready = true;
            else if (isPlayer2Joined)
                player2Ready = false;
            else
                player2Ready = true;

            if (isPlayer3Joined && isPlayer3Ready)
                player3Ready = true;
            else if (isPlayer3Joined)
                player3Ready = false;
            else
                player3Ready = true;

            if (isPlayer4Joined && isPlayer4Ready)
                player4Ready = true;
            else if (isPlayer4Joined)
                player4Ready = false;
            else
                player4Ready = true;

            // With no pad joined all four slots pass, so the joined check keeps an empty lobby
            // from starting a game.
            return player1Ready && player2Ready && player3Ready && player4Ready && CheckAtLeastOnePlayerJoined();
        }


        /// <summary>
        /// Draws the main menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws in two layers: background and stars into the main render target, and the
            // title, prompts, sprites, button row and menu entries into a separate transparent
            // render target, then both are copied to the back buffer.
            string strText = "";
            Texture2D img;
            float aButtonScale;

            Game1 game = (ScreenManager.Game as Game1);
            // Until file handling has been set up nothing is drawn, matching the same check in
            // HandleInput and Update.
            if (!game.isFileHandlingInitialised)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Render to the main render target.
            game.GraphicsDevice.SetRenderTarget(game.MainRenderTarget);

            // The scrolling background is drawn into the main render target without clearing it
            // first.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();

            // The stars draw themselves after the background batch has ended.
            twinklingStars.Draw(gameTime, null);

            // Render to the shockwave render target.
            game.GraphicsDevice.SetRenderTarget(game.ShockwaveRenderTarget);
            // The second target is cleared to transparent black so that only what is drawn this
            // frame shows when it is blended over the background.
            game.GraphicsDevice.Clear(new Color(0,0,0,0));

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.DrawString(titleFont, GetTitle(), titlePos, Color.White);

            // Prompt choice for pad One, repeated below for pads Two to Four: ready shows Back and
            // LEAVE, joined shows Start and READY, and otherwise A and JOIN.
            if (isPlayer1Ready)
            {
                img = backButton;
                strText = strLeave;
            }
            else if (isPlayer1Joined)
            {
                strText = strReady;
                img = startButton;
            }
            else
            {
                img = aButton;
                strText = strJoin;
            }

            // Only the Start image pulses; the A and Back images are drawn at the plain button
            // scale.
            aButtonScale = buttonScale;
            if (img == startButton)
                aButtonScale = buttonScale * currentScale;

            // Pictures are filled in by the profile callback and cleared on sign-out; without a
            // picture the name is drawn at the unshifted player position.
            Texture2D gamerPicture = game.Players.gamerPictures[0];
            if (gamerPicture != null)
            {
                spriteBatch.Draw(gamerPicture, player1Pos + new Vector2(0, gamerPicYOffset), null, Color.White, 0f, Vector2.Zero, scaleGamerPic, SpriteEffects.None, 0f);

                Vector2 namePos = player1Pos;
                // The name is pushed right by the picture's half-size width, e.g. 32 pixels for a
                // 64 pixel picture.
                namePos.X += gamerPicture.Width * scaleGamerPic;
                spriteBatch.DrawString(playerFont, player1Name, namePos, Color.White);
            }
            else
                spriteBatch.DrawString(playerFont, player1Name, player1Pos, Color.White);

            // The full texture is drawn as the source rectangle, at the scale chosen above, from
            // the button's top-left corner.
            spriteBatch.Draw(img, startButton1Pos, new Rectangle(0, 0, img.Width, img.Height), Color.White, 0, Vector2.Zero, aButtonScale, SpriteEffects.None, 0.0f);
            // The label is drawn at the prompt position from LoadContent and does not follow the
            // pulsing size.
            spriteBatch.DrawString(joinReadyFont, strText, joinReady1Pos, Color.White);

            if (isPlayer2Ready)
            {
                img = backButton;
                strText = strLeave;
            }
            else if (isPlayer2Joined)
            {
                strText = strReady;
                img = startButton;
            }
            else
            {
                img = aButton;
                strText = strJoin;
            }

            aButtonScale = buttonScale;
            if (img == startButton)
                aButtonScale = buttonScale * currentScale;

            gamerPicture = game.Players.gamerPictures[1];
            if (gamerPicture != null)
            {
                spriteBatch.Draw(gamerPicture, player2Pos + new Vector2(0, gamerPicYOffset), null, Color.White, 0f, Vector2.Zero, scaleGamerPic, SpriteEffects.None, 0f);

                Vector2 namePos = player2Pos;
                namePos.X += gamerPicture.Width * scaleGamerPic;
                spriteBatch.DrawString(playerFont, player2Name, namePos, Color.White);
            }
            else
                spriteBatch.DrawString(playerFont, player2Name, player2Pos, Color.White);

            spriteBatch.Draw(img, startButton2Pos, new Rectangle(0, 0, img.Width, img.Height), Color.White, 0, Vector2.Zero, aButtonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(joinReadyFont, strText, joinReady2Pos, Color.White);

            if (isPlayer3Ready)
            {
                img = backButton;
                strText = strLeave;
            }
            else if (isPlayer3Joined)
            {
                strText = strReady;
                img = startButton;
            }
            else
            {
                img = aButton;
                strText = strJoin;
            }

            aButtonScale = buttonScale;
            if (img == startButton)
                aButtonScale = buttonScale * currentScale;

            gamerPicture = game.Players.gamerPictures[2];
            if (gamerPicture != null)
            {
                spriteBatch.Draw(gamerPicture, player3Pos + new Vector2(0, gamerPicYOffset), null, Color.White, 0f, Vector2.Zero, scaleGamerPic, SpriteEffects.None, 0f);

                Vector2 namePos = player3Pos;
                namePos.X += gamerPicture.Width * scaleGamerPic;
                spriteBatch.DrawString(playerFont, player3Name, namePos, Color.White);
            }
            else
                spriteBatch.DrawString(playerFont, player3Name, player3Pos, Color.White);
            spriteBatch.Draw(img, startButton3Pos, new Rectangle(0, 0, img.Width, img.Height), Color.White, 0, Vector2.Zero, aButtonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(joinReadyFont, strText, joinReady3Pos, Color.White);

            if (isPlayer4Ready)
            {
                img = backButton;
                strText = strLeave;
            }
            else if (isPlayer4Joined)
            {
                strText = strReady;
                img = startButton;
            }
            else
            {
                img = aButton;
                strText = strJoin;
            }

            aButtonScale = buttonScale;
            if (img == startButton)
                aButtonScale = buttonScale * currentScale;

            gamerPicture = game.Players.gamerPictures[3];
            if (gamerPicture != null)
            {
                spriteBatch.Draw(gamerPicture, player4Pos + new Vector2(0, gamerPicYOffset), null, Color.White, 0f, Vector2.Zero, scaleGamerPic, SpriteEffects.None, 0f);

                Vector2 namePos = player4Pos;
                namePos.X += gamerPicture.Width * scaleGamerPic;
                spriteBatch.DrawString(playerFont, player4Name, namePos, Color.White);
            }
            else
                spriteBatch.DrawString(playerFont, player4Name, player4Pos, Color.White);

            spriteBatch.Draw(img, startButton4Pos, new Rectangle(0, 0, img.Width, img.Height), Color.White, 0, Vector2.Zero, aButtonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(joinReadyFont, strText, joinReady4Pos, Color.White);

            // The pad sprites are drawn only for joined pads; unjoined sprites are still updated
            // each frame in Update.
            for (int i = 0; i < 4; i++)
            {
                bool isJoined = false;
                switch (i)
                {
                    case Players.Player1Index:
                        isJoined = isPlayer1Joined;
                        break;
                    case Players.Player2Index:
                        isJoined = isPlayer2Joined;
                        break;
                    case Players.Player3Index:
                        isJoined = isPlayer3Joined;
                        break;
                    case Players.Player4Index:
                        isJoined = isPlayer4Joined;
                        break;
                }
                // A joined pad shows its animated sprite beside its prompt.
                if (isJoined)
                    playerSprites[i].Draw(gameTime, spriteBatch);
            }

            // The bottom row uses the fixed button scale, without the pulse, at the positions
            // worked out in LoadContent.
            spriteBatch.Draw(xButton, xButtonPos, new Rectangle(0, 0, xButton.Width, xButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(buttonFont, strOptions, xMessagePos, Color.White);

            spriteBatch.Draw(yButton, yButtonPos, new Rectangle(0, 0, yButton.Width, yButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(buttonFont, strHighScore, yMessagePos, Color.White);

            spriteBatch.Draw(bButton, bButtonPos, new Rectangle(0, 0, bButton.Width, bButton.Height), Color.White, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(buttonFont, strQuitGame, bMessagePos, Color.White);

            // The menu entries and bumpers go into the same batch, so they land on the second
            // render target with the rest of the interface.
            DrawMenuOptions(spriteBatch, gameTime);

            spriteBatch.End();

            // Set back to the backbuffer.
            game.GraphicsDevice.SetRenderTarget(null);

            // Copy everything rendered to the main render target to the backbuffer.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The main target is copied to the back buffer at the origin and without scaling.
            spriteBatch.Draw(game.MainRenderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();

            // The shockwave texture is drawn in its own batch with One / InverseSourceAlpha
            // (AlphaBlend), which treats it as premultiplied alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // The interface layer is placed at the client offset and scaled by ClientScale, so
            // positions worked out in client coordinates map onto the back buffer.
            spriteBatch.Draw(
                game.ShockwaveRenderTarget,
                new Vector2(game.ClientLeftOffset, game.ClientTopOffset),
                null,
                Color.White,
                0f,
                Vector2.Zero,
                game.ClientScale,
                SpriteEffects.None,
                0f);

            spriteBatch.End();

            // While the screen is transitioning, the back buffer is faded using 255 minus
            // TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        void DrawMenuOptions(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Stacks the menu entries downward from the game type line, centers each by its
            // measured width, and records which entry is highlighted for HandleInput.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // The starting height comes from gameTypePos1, which Update recalculates each frame.
            float yPos = gameTypePos1.Y;
            for (int i = 0; i < menuEntries.Count; ++i)
            {
                MenuEntryInvaders menuEntry = menuEntries[i] as MenuEntryInvaders;

                Vector2 measureSize;
                Vector2 position;

                // Map a (name / value) type with width
                if (menuEntry.IsNameValue)
                {
                    // A name/value entry is measured as name width plus value width, using the
                    // height of the name.
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Name);
                    measureSize.X += ScreenManager.BlueFont.MeasureString(menuEntry.Value).X;
                }
                else
                    measureSize = ScreenManager.BlueFont.MeasureString(menuEntry.Text);

                // Is this menu entry is being selected?
                bool isSelected = IsActive && (i == selectedEntry);
                // An entry counts as highlighted only while the screen is active, so
                // currentSelected is not changed while another screen has focus.
                if (isSelected)
                {
                    // This is the only place in the class that sets currentSelected, so
                    // HandleInput routes left and right presses to the entry highlighted on the
                    // last draw.
                    currentSelected = menuEntry;
                    // Both branches give the same centered position; it is used for plain entries
                    // and for placing the bumpers.
                    position = new Vector2((viewportSize.X - measureSize.X) / 2, yPos);
                }
                else
                {
                    position = new Vector2((viewportSize.X - measureSize.X) / 2, yPos);
                }

                // Draw text, centered on the middle of each line.
                if (menuEntry.IsNameValue)
                    menuEntry.Draw(this, yPos, 0f, isSelected, gameTime);
                else
                    menuEntry.Draw(this, position, isSelected, gameTime);

                // Draw the selected entry bumpers 
                if (isSelected)
                {
                    // The left bumper ends 20 pixels before the text and the right one starts 20
                    // pixels after it, both raised by 20. Example: 300 pixel text on a 1280
                    // viewport starts at X 490, so the right bumper sits at 810.
                    Vector2 bumperPos = new Vector2(position.X - (leftBumper.Width * bumperScale) - 20, position.Y - 20);
                    spriteBatch.Draw(leftBumper, bumperPos, new Rectangle(0, 0, leftBumper.Width, leftBumper.Height), Color.White, 0, Vector2.Zero, bumperScale, SpriteEffects.None, 0.0f);
                    bumperPos = new Vector2(measureSize.X + position.X + 20, position.Y - 20);
                    spriteBatch.Draw(rightBumper, bumperPos, new Rectangle(0, 0, rightBumper.Width, rightBumper.Height), Color.White, 0, Vector2.Zero, bumperScale, SpriteEffects.None, 0.0f);
                }

                // Each entry reports its own height, which moves the next entry down.
                yPos += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            Game1 game = (ScreenManager.Game as Game1);
            // The base update runs before the early returns below, so it still happens while file
            // handling is not ready or a trial message is up.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Nothing animates until file handling is set up.
            if (!game.isFileHandlingInitialised)
                return;

            // While a trial message screen is open, the music countdown, pulse, background, stars,
            // sprites and rumbles all stop advancing.
            if (TrialMessages.screen != null)
            {
                return;
            }

            if (!isMusicStarted)
            {
                // avoid launch noise! start music after half a second
                float tics = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // The half second is counted from the first update that gets past the checks
                // above.
                startMusicTimer -= tics;
                // Reaching zero starts the music once; isMusicStarted keeps it from starting
                // again.
                if (startMusicTimer <= 0)
                {
                    isMusicStarted = true;
                    game.SoundManager.StartMenuMusic();
                }
            }


            // The pulse advances here, so the READY button scale changes only while updates run.
            GrowShrinkButton(gameTime);
            scrollingBackground.Update(gameTime);
            twinklingStars.Update(gameTime);

            for (int i = 0; i < 4; i++)
            {
                // Every sprite is updated, whether or not its pad is joined, with an empty
                // clipping rectangle.
                playerSprites[i].Update(gameTime, Rectangle.Empty);
            }

            // Ongoing join rumbles advance here.
            rumblers.Update(gameTime);

            // Get the sizes / positions of all the strings / recalc the game type / difficulty positions because the new values may be in the text
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // Centers "GAME TYPE: " plus the current value. Example: a 250 pixel label and a 150
            // pixel value on a 1280 viewport give X = (1280 - 400) / 2 = 440, and the value
            // position below starts at 440 + 250 = 690.
            Vector2 size = redFont.MeasureString(strGameType);
            size.X += redFont.MeasureString(game.GameplayStateManager.GetCurrentGameTypeString()).X;

            gameTypePos1 = new Vector2();
            gameTypePos1.X = (viewportSize.X - size.X) / 2;
            // 440 pixels below the client top; DrawMenuOptions starts its entries from this
            // height.
            gameTypePos1.Y = clientRect.Top + GameTypePosYOffset;

            // The value part starts where the label ends.
            size = redFont.MeasureString(strGameType);
            gameTypePos2 = new Vector2();
            gameTypePos2.Y = gameTypePos1.Y;
            gameTypePos2.X = gameTypePos1.X + size.X;

            size = redFont.MeasureString(strDifficulty);
            size.X += redFont.MeasureString(game.GameplayStateManager.GetCurrentDifficultyString()).X;

            diffPos1 = new Vector2();
            // The difficulty line is one text height below the game type line and is centered on
            // its own combined width.
            diffPos1.Y = gameTypePos1.Y + size.Y;
            diffPos1.X = (viewportSize.X - size.X) / 2;

            size = redFont.MeasureString(strDifficulty);
            diffPos2 = new Vector2();
            diffPos2.Y = diffPos1.Y;
            // The difficulty value starts where its label ends, mirroring the game type pair.
            diffPos2.X = diffPos1.X + size.X;
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Passes the pad from the event arguments straight to StartGame.
            StartGame(e.PlayerIndex);
        }

        /// <summary>
        /// Clears the ready flag but leaves the pad joined, so it stays in the lobby showing READY
        /// and has to press start again.
        /// </summary>
        void MakePlayerUnReady(PlayerIndex playerIndex)
        {
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    // The same single flag is cleared for each pad; an index outside One to Four
                    // changes nothing.
                    isPlayer1Ready = false;
                    break;

                case PlayerIndex.Two:
                    isPlayer2Ready = false;
                    break;

                case PlayerIndex.Three:
                    isPlayer3Ready = false;
                    break;

                case PlayerIndex.Four:
                    isPlayer4Ready = false;
                    break;
            }
        }
        /// <summary>
        /// Starts the main game.
        /// </summary>
        void StartGame(PlayerIndex playerIndex)
        {
            Game1 game = (ScreenManager.Game as Game1);

            // The game state is reset before the ready pads are added, so nothing carries over
            // from an earlier game.
            game.IsGameOver = false;

            // Players are initialised, then gameplay state and statistics are reset, before any
            // pad is added.
            game.Players.Init();
            game.GameplayStateManager.Reset();
            game.Stats.ResetGameStats();

            // Ready pads are added as players; any other slot is set to zero lives. Because
            // StartGame follows the all-joined-ready check, ready and joined match here.
            if (isPlayer1Ready)
                game.Players.AddPlayer(PlayerIndex.One);
            else
                game.GameplayStateManager.SetNumLivesRemaining(Players.Player1Index, 0);

            if (isPlayer2Ready)
                game.Players.AddPlayer(PlayerIndex.Two);
            else
                game.GameplayStateManager.SetNumLivesRemaining(Players.Player2Index, 0);

            if (isPlayer3Ready)
                game.Players.AddPlayer(PlayerIndex.Three);
            else
                game.GameplayStateManager.SetNumLivesRemaining(Players.Player3Index, 0);

            if (isPlayer4Ready)
                game.Players.AddPlayer(PlayerIndex.Four);
            else
                game.GameplayStateManager.SetNumLivesRemaining(Players.Player4Index, 0);

            // Positions are reset after all players have been added, so every added player is
            // placed.
            game.Players.ResetPlayerPositions();

            // The lobby names, gamertags or the Player1 to Player4 defaults, are copied into the
            // Players object for use during play.
            game.Players.Player1Name = player1Name;
            game.Players.Player2Name = player2Name;
            game.Players.Player3Name = player3Name;
            game.Players.Player4Name = player4Name;

            // Join rumbles are stopped here so none continue after the menu.
            rumblers.StopAndRemoveAll();

            game.HighScores.Init();

            GameplayStateManager.GenerateRandomBonusInvaderPatterns();

            // The chosen game type sets up the gameplay mode; in trial mode Blaster and SkillShot
            // may stop the start here.
            GameplayStateManager.EnumGameType gameType = (ScreenManager.Game as Game1).GameplayStateManager.CurrentGameType;
            switch (gameType)
            {
                case GameplayStateManager.EnumGameType.Normal:
                    game.GameplayStateManager.SetGameTypeNormal();
                    break;

                case GameplayStateManager.EnumGameType.Blaster:
                    game.GameplayStateManager.SetGameTypeBlaster();
                    // The first trial Blaster start shows the purchase message and returns; a
                    // later one goes ahead from level 4.
                    if (Guide.IsTrialMode)
                    {
                        if (!bBlasterPurchaseScreenShown)
                        {
                            // The latch is set before the message so the next attempt skips it.
                            bBlasterPurchaseScreenShown = true;

                            // Unready the player so he has to start the game again!
                            MakePlayerUnReady(playerIndex);

                            // After this return the handlers stay attached and the music keeps
                            // playing, but the reset and player setup above have already been done
                            // and will be redone on the next start.
                            TrialMessages.ShowBlasterTrialMessage(ScreenManager, true);
                            return;
                        }
                        else
                            game.GameplayStateManager.Level = 4;
                    }
                    break;

                case GameplayStateManager.EnumGameType.SkillShot:
                    // SkillShot follows the same first-time trial pattern but does not change the
                    // level when it goes ahead.
                    game.GameplayStateManager.SetGameTypeSkillShot();

                    if (Guide.IsTrialMode)
                    {
                        if (!bSkillPurchaseScreenShown)
                        {
                            // Like the Blaster case, the starting pad is unreadied so another
                            // start press is needed.
                            bSkillPurchaseScreenShown = true;

                            // Unready the player so he has to start the game again!
                            MakePlayerUnReady(playerIndex);

                            TrialMessages.ShowSkillShotTrialMessage(ScreenManager, true);
                            return;
                        }
                    }
                    break;
            }

            // Stop the gamer sign-in/out handlers
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(HandlePlayerSignedIn);
            // Removing with a new delegate instance works because delegates compare equal on
            // target and method.
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(HandlePlayerSignedOut);

            // Menu music stops just before the loading screen takes over.
            game.SoundManager.StopMenuMusic();

            // Removes the sign-in/out handlers, stops menu music and loads the gameplay screen;
            // only reached when no trial prompt returned first, so a trial Blaster or SkillShot
            // start that shows its purchase message leaves the menu running, its handlers
            // attached and music playing.
            LoadingScreen.Load(ScreenManager, false, playerIndex, new GameplayScreen());
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen(), e.PlayerIndex);
        }


        /// <summary>
        /// Cancelling the main menu does nothing.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }


        /// <summary>
        /// Accept handler of the quit box: plays the accept sound and then exits the game.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            (ScreenManager.Game as Game1).SoundManager.PlayMessageBoxAcceptedSound();
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Takes the gamertag and signed-in flag for the pad that signed in, then asks for the
        /// gamer's profile so a picture can be shown.
        /// </summary>
        void HandlePlayerSignedIn(object sender, SignedInEventArgs e)
        {
            SignedInGamer gamer = e.Gamer;
            // An index outside One to Four falls through the switch, but the profile request below
            // is still made.
            switch (gamer.PlayerIndex)
            {
                case PlayerIndex.One:
                    player1Name = gamer.Gamertag;
                    isPlayer1SignedIn = true;
                    break;
                case PlayerIndex.Two:
                    player2Name = gamer.Gamertag;
                    isPlayer2SignedIn = true;
                    break;
                case PlayerIndex.Three:
                    player3Name = gamer.Gamertag;
                    isPlayer3SignedIn = true;
                    break;
                case PlayerIndex.Four:
                    player4Name = gamer.Gamertag;
                    isPlayer4SignedIn = true;
                    break;
            }

            // The picture request runs asynchronously; the name shows at once and the picture
            // appears when the callback stores it.
            FetchGamerProfile(gamer);
        }

        /// <summary>
        /// Starts the profile request with the gamer as the async state so the callback can recover
        /// it; an exception while starting is swallowed and the picture is left as it was.
        /// </summary>
        void FetchGamerProfile(Gamer gamer)
        {
            try
            {
                gamer.BeginGetProfile(endGetProfile, gamer);
            }
            catch { }
        }


        /// <summary>
        /// Runs on the completion callback, not the game loop; any failure, including a null
        /// profile, leaves the previous picture in place. The picture is kept only while the
        /// gamer is still signed in on that pad, so a late callback after a sign-out does not
        /// bring it back.
        /// </summary>
        void endGetProfile(IAsyncResult result)
        {
            try
            {
                // The gamer passed as state in FetchGamerProfile is recovered here; a wrong type
                // becomes null and the catch ends the callback.
                SignedInGamer gamer = result.AsyncState as SignedInGamer;
                GamerProfile gamerProfile = gamer.EndGetProfile(result);
                // The pad index doubles as the slot in the shared picture array.
                int playerIndex = (int)gamer.PlayerIndex;
                Texture2D[] gamerPictures = (ScreenManager.Game as Game1).Players.gamerPictures;
                // The array is locked because the sign-out handler clears slots in the same array.
                lock (gamerPictures)
                {
                    // A reference comparison, so a different gamer now on the pad, or none, does
                    // not get this picture.
                    if (Gamer.SignedInGamers[gamer.PlayerIndex] == gamer)
                        gamerPictures[playerIndex] = gamerProfile.GamerPicture;
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the pad's picture under the array lock and restores the default name and
        /// signed-in flag; joined and ready flags are untouched, so a signed-out pad stays in the
        /// lobby under its default name.
        /// </summary>
        void HandlePlayerSignedOut(object sender, SignedOutEventArgs e)
        {
            SignedInGamer gamer = e.Gamer;
            PlayerIndex playerIndex = gamer.PlayerIndex;
            Texture2D[] gamerPictures = (ScreenManager.Game as Game1).Players.gamerPictures;
            // The same lock as the profile callback, so a clear and a late set for one slot are
            // not interleaved.
            lock (gamerPictures)
                gamerPictures[(int)playerIndex] = null;
            // The names reset to the same defaults that GetPlayerNames uses.
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    player1Name = "Player1";
                    isPlayer1SignedIn = false;
                    break;
                case PlayerIndex.Two:
                    player2Name = "Player2";
                    isPlayer2SignedIn = false;
                    break;
                case PlayerIndex.Three:
                    player3Name = "Player3";
                    isPlayer3SignedIn = false;
                    break;
                case PlayerIndex.Four:
                    player4Name = "Player4";
                    isPlayer4SignedIn = false;
                    break;
            }
        }
    }
}
