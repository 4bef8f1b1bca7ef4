/*
 * Runs one level of play. LoadContent picks random background colours and a nebula image, builds
 * the scrolling background, creates a level manager suited to the game type and pending level
 * type, attaches its shaders, and then initializes it. Each frame, Update advances the play clock
 * and drives the background and level manager while the screen is active. HandleInput deals with
 * controller disconnects, late joins, pausing, and per-player movement and firing. Draw renders
 * the background through the shockwave shader before the level itself. LoadContent must run first,
 * because Update, Draw and HandleInput all dereference gameLevelManager without a null check.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IxsaNia;

namespace GameStateManagement
{
    public class GameplayScreen : GameScreen
    {
        #region Constants

        /// <summary>
        /// Seconds from the start of the level during which a new player may still join.
        /// CanPlayerJoin compares currentPlayTime against it.
        /// </summary>
        private const float playerJoinTime = 20.0f;

        #endregion Constants

        #region Fields

        ContentManager content;
        SpriteFont gameFont;

        /// <summary>
        /// Screens scrolling background.
        /// </summary>
        private ScrollingBackground scrollingBackground;

        private FrameRateCounter frameRateCounter;

        // Player variables
        private Vector2 playerPosition = new Vector2(100, 100);
        private Vector2 enemyPosition = new Vector2(100, 100);

        // A random number generator
        private Random random = new Random();

        /// <summary>
        /// Set by CreateGameLevelManager during LoadContent. It may hold a UFO or invader bonus
        /// subclass, which can be chosen by game type alone.
        /// </summary>
        private GameLevelManager gameLevelManager;

        /// <summary>
        /// How long the player has been in the current level.
        /// </summary>
        private float currentPlayTime;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // A three-second fade in. While TransitionPosition is above zero, Draw darkens the
            // back buffer by the transition alpha.
            TransitionOnTime = TimeSpan.FromSeconds(3.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Destructor.  Called by garbage collector just before object is destroyed.
        /// </summary>
        ~GameplayScreen()
        {
            // The finalizer runs at a time the garbage collector chooses. The null check covers a
            // screen whose LoadContent never ran.
            if (gameLevelManager!=null) gameLevelManager.FreeResources();
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            Game1 game = ScreenManager.Game as Game1;
            ContentManager gameContent = ScreenManager.Game.Content;

            // Create Background
            game.GameplayStateManager.ChooseRandomNebulaColour();
            game.GameplayStateManager.ChooseRandomNebulaImage();
            game.GameplayStateManager.ChooseRandomBackgroundColour();

            // The nebula image and the colours set on the next lines come from the random choices
            // above, so those choices have to be made first.
            scrollingBackground = new ScrollingBackground(gameContent, @"images\starbackground1",game.GameplayStateManager.CurrentNebulaImage, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height, false);
            scrollingBackground.ParallaxColour=game.GameplayStateManager.CurrentNebulaColour;
            scrollingBackground.BackgroundColour = game.GameplayStateManager.CurrentBackgroundColour;
            scrollingBackground.BackgroundScrollSpeed = -20.0f;

            // This must come before the shader setup, because the shaders are stored on, and
            // given, the newly created manager.
            CreateGameLevelManager();

            gameLevelManager.ShaderShockwave = new ShaderShockwave(scrollingBackground, game, gameLevelManager);
            gameLevelManager.ShaderShockwave.LoadContent();
            gameLevelManager.ShaderBrighten = new ShaderBrighten(game, gameLevelManager);
            gameLevelManager.ShaderBrighten.LoadContent();
                
            // CreateGameLevelManager has already copied NextLevelType into CurrentLevelType, so
            // this test sees the level just created, not the previous one.
            if(game.GameplayStateManager.CurrentLevelType==GameplayStateManager.EnumLevelType.LevelBonusInvaders)
            {
                gameLevelManager.ShaderInvader = new ShaderInvader(game, gameLevelManager);
                gameLevelManager.ShaderInvader.LoadContent();
                gameLevelManager.ShaderInvader.Start();
            }

            // The manager receives the screen manager, controlling player and state manager before
            // Initialize, which is called last.
            gameLevelManager.ScreenManager = ScreenManager;
            gameLevelManager.ControllingPlayer = ControllingPlayer;
            gameLevelManager.GameplayStateManager = game.GameplayStateManager;
            gameLevelManager.Initialize();
        }

        /// <summary>
        /// Create new game level manager
        /// </summary>
        private void CreateGameLevelManager()
        {
            Game1 game=ScreenManager.Game as Game1;

            // For a Normal game the manager follows NextLevelType. That choice is then made
            // current and NextLevelType is reset to LevelNormal, so a bonus level runs once unless
            // something sets it again. SkillShot and Blaster pin both the current and next level
            // to their bonus type, so every level is that bonus.
            switch (game.GameplayStateManager.CurrentGameType)
            {
                 case GameplayStateManager.EnumGameType.Normal:

                switch (game.GameplayStateManager.NextLevelType)
                {
                    case GameplayStateManager.EnumLevelType.LevelBonusUFO:
                        gameLevelManager = new UFOBonusLevelManager(game);
                        break;
                    case GameplayStateManager.EnumLevelType.LevelBonusInvaders:
                        gameLevelManager = new InvaderBonusLevelManager(game);
                        break;
                    default: //assume GameplayStateManager.EnumLevelType.LevelNormal
                        gameLevelManager = new GameLevelManager(game);
                        break;
                }
                game.GameplayStateManager.CurrentLevelType = game.GameplayStateManager.NextLevelType;
                game.GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelNormal;
                break;

             case GameplayStateManager.EnumGameType.SkillShot:
                gameLevelManager = new InvaderBonusLevelManager(game);
                game.GameplayStateManager.CurrentLevelType = GameplayStateManager.EnumLevelType.LevelBonusInvaders;
                game.GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelBonusInvaders;
                break;

             case GameplayStateManager.EnumGameType.Blaster:
                gameLevelManager = new UFOBonusLevelManager(game);
                game.GameplayStateManager.CurrentLevelType = GameplayStateManager.EnumLevelType.LevelBonusUFO;
                game.GameplayStateManager.NextLevelType = GameplayStateManager.EnumLevelType.LevelBonusUFO;
                break;
            }

            // Gives the level manager a reference back to this screen.
            gameLevelManager.gamePlayScreen=this;
        }

        /// <summary>
        /// Example in the full version: a Normal game on a normal level 1, 12 s in, with 2 players
        /// in use, returns true. The same game at 21 s returns false. In trial mode the time limit
        /// applies first, and a Blaster game ignores the level number. Exactly 20.0 s still allows
        /// a join in both modes.
        /// </summary>
        public bool CanPlayerJoin()
        {
            Game1 game=ScreenManager.Game as Game1;

            bool canPlayerJoin;
            if(Guide.IsTrialMode)
            {
                if (currentPlayTime>playerJoinTime) return false;

                if(game.GameplayStateManager.CurrentGameType==GameplayStateManager.EnumGameType.Blaster) canPlayerJoin=true;
                else canPlayerJoin=(gameLevelManager.GameplayStateManager.Level==1);
            }
            else canPlayerJoin = ((gameLevelManager.GameplayStateManager.Level == 1) && (currentPlayTime <= playerJoinTime));

            if (!canPlayerJoin) return false;

            int numPlayers=game.Players.GetNumPlayersInUse();
            // In trial mode a join is refused once two players are in use, so at most two can
            // play. Otherwise the limit is four pad slots.
            if(Guide.IsTrialMode && numPlayers>1) return false;
            if (numPlayers >= 4) return false;

            // In a Normal game, joining is allowed only on a normal level and never during a bonus
            // level. Every other game type allows it.
            if (game.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Normal && game.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelNormal)
                return true;
            if (game.GameplayStateManager.CurrentGameType!=GameplayStateManager.EnumGameType.Normal)
                return true;
            return false;
        }

        #endregion Initialization

        #region Update and Draw

        /// <summary>
        /// Updates the state of the game.  This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Play time builds up before the GameOverEnd and IsActive checks, so time spent behind
            // a pause screen also counts toward the join window.
            currentPlayTime += elapsed;

            if (gameLevelManager.CurrentGameState == GameLevelManager.GameState.GameOverEnd)
                    return;

            // The shockwave keeps animating even when the screen is not active, because it is
            // updated before the IsActive check.
            gameLevelManager.ShaderShockwave.Update(gameTime);

            if (IsActive)
            {
                KeyboardState keyboardState = Keyboard.GetState();
                // PageUp and PageDown shift the background offset by 1 for every frame the key is
                // held.
                if (keyboardState.IsKeyDown(Keys.PageUp))
                    scrollingBackground.BackgroundOffset -= 1.0f;
                if (Keyboard.GetState().IsKeyDown(Keys.PageDown))
                    scrollingBackground.BackgroundOffset += 1.0f;

                scrollingBackground.Update(gameTime);

                // Update the levelMgr
                gameLevelManager.Update(gameTime);
            }
        }

        /// <summary>
        /// Handles player movement from gamepad.
        /// </summary>
        private void HandlePlayerMovement(InputState input, PlayerIndex playerIndex)
        {
            Game1 game=ScreenManager.Game as Game1;

            if (!game.Players.IsActivePlayer((int)playerIndex)) return;

            PlayerIndex iPlayer;

            // If a pad reports both left and right, left wins. If it reports neither, the player
            // is stopped, so movement lasts only while the input is held.
            if (input.IsPlayerLeft(playerIndex,out iPlayer)) game.Players.MovePlayerLeft(playerIndex);
            else if (input.IsPlayerRight(playerIndex,out iPlayer)) game.Players.MovePlayerRight(playerIndex);
            else game.Players.StopMoving(playerIndex);
        }

        private void HandlePlayerFire(InputState input,PlayerIndex playerIndex)
        {
            Game1 game=ScreenManager.Game as Game1;

            if (!game.Players.IsActivePlayer((int)playerIndex)) return;

            PlayerIndex iPlayer;

            if (input.IsPlayerFire(playerIndex,out iPlayer))
                game.Players.FirePlayerBullet(playerIndex);
        }

        /// <summary>
        /// Pauses all sounds and pushes a screen that prompts for the given slot's controller. The
        /// player name is given a leading space.
        /// </summary>
        private void PauseUntilControllerPluggedIn(int playerIndex)
        {
            (ScreenManager.Game as Game1).SoundManager.PauseAllSounds();

            NewInsertControllerScreen insertControllerScreen = new NewInsertControllerScreen();
            insertControllerScreen.PlayerIndex = playerIndex;
            insertControllerScreen.PlayerName=" "+(ScreenManager.Game as Game1).Players.GetPlayerNameForIndex(playerIndex);
            ScreenManager.AddScreen(insertControllerScreen, null);
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if(input==null) throw new ArgumentNullException("input");

            Game1 game=ScreenManager.Game as Game1;

            // Look up inputs for the active player profile.
            int playerIndexAsInt = (int)ControllingPlayer;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndexAsInt];

            // Each frame checks all four pad slots. Active players are checked for a disconnect,
            // and free slots may join; a player in use who is exploding or dead does not join again.
            for(int playerIndex = 0; playerIndex < 4; playerIndex++)
            {
                if (game.Players.IsActivePlayer(playerIndex))
                {
                    // A pad that was seen connected but is no longer connected triggers the
                    // prompt. This check runs only for active players.
                    if(input.GamePadWasConnected[playerIndex] && !input.CurrentGamePadStates[playerIndex].IsConnected)
                    {
                        PauseUntilControllerPluggedIn(playerIndex);
                    }
                }
                else if (!game.Players.IsPlayerInUse(playerIndex))
                {
                    // CanPlayerJoin is checked again for each free slot, so the join limits
                    // reflect players added earlier in the same loop.
                    if(CanPlayerJoin() && input.CurrentGamePadStates[playerIndex].IsConnected)
                    {
                        PlayerIndex player;
                        if(input.IsStartNewGame((PlayerIndex)playerIndex, out player))
                        {
                            // The position is set before the player is registered with the players
                            // list, the state manager and the score component.
                            game.Players.SetPlayerPosition(playerIndex);
                            game.Players.AddPlayer((PlayerIndex)playerIndex);
                            game.GameplayStateManager.AddPlayer(playerIndex);
                            game.GameLevelManager.scoreComponent.AddPlayer(playerIndex);
                            game.SoundManager.PlayPlayerJoinedSound();
                        }
                    }
                }
            }

            PlayerIndex iPlayer;

            // A press from any pad counts. It opens the pause screen only if nobody is active, or
            // if the presser is an active player, and only once that player's level time exceeds 1
            // s. Because of the else, movement and firing are skipped on any frame where pause is
            // pressed, even when the press is ignored.
            if (input.IsPauseGame(null,out iPlayer))
            {
                if ((!game.Players.IsSomeActivePlayers() || game.Players.IsActivePlayer((int)iPlayer)) && game.Players.GetLevelTime((int)iPlayer) > 1f)
                {
                    game.SoundManager.PauseAllSounds();

                    ScreenManager.AddScreen(new NewPauseScreen(), iPlayer);
                    return;
                }
            }
            else if (gameLevelManager.CurrentGameState == GameLevelManager.GameState.InGame)
            {
                // All four slots are polled here, and the helpers return early for slots with no
                // active player.
                HandlePlayerMovement(input,PlayerIndex.One);
                HandlePlayerMovement(input, PlayerIndex.Two);
                HandlePlayerMovement(input, PlayerIndex.Three);
                HandlePlayerMovement(input, PlayerIndex.Four);

                HandlePlayerFire(input,PlayerIndex.One);
                HandlePlayerFire(input, PlayerIndex.Two);
                HandlePlayerFire(input, PlayerIndex.Three);
                HandlePlayerFire(input, PlayerIndex.Four);
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Once the game is over nothing is drawn, which matches the early return in Update.
            if (gameLevelManager.CurrentGameState == GameLevelManager.GameState.GameOverEnd)
                return;

            // Store current spriteBatch to pass onto shockwave
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Game1 game = ScreenManager.Game as Game1;

            // Render scrolling background (maintains separate shockwave render target)
            game.GraphicsDevice.SetRenderTarget(game.ShockwaveRenderTarget);

            // The background is drawn into the shockwave render target rather than the screen, so
            // the shockwave shader can sample it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            scrollingBackground.Draw(spriteBatch);
            spriteBatch.End();
            
            // Switches to the main target, or to the back buffer when null is passed, before the
            // shockwave draws the captured background onto it.
            if (game.UseMainGameRenderTarget) game.GraphicsDevice.SetRenderTarget(game.MainRenderTarget);
            else game.GraphicsDevice.SetRenderTarget((RenderTarget2D)null);
            
            gameLevelManager.ShaderShockwave.Draw(gameTime, spriteBatch, game.ShockwaveRenderTarget);

            // When the main target is in use, the shockwave target is bound again and cleared to
            // transparent black, so the level drawn below lands there. Otherwise the level is
            // drawn onto the back buffer.
            if (game.UseMainGameRenderTarget)
            {
                game.GraphicsDevice.SetRenderTarget(game.ShockwaveRenderTarget);
                game.GraphicsDevice.Clear(new Microsoft.Xna.Framework.Color(0, 0, 0, 0));
            }

                if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.GameOverEnd)
                    gameLevelManager.Draw(gameTime);                

                // If the game is transitioning between screens, fade it to black
                if (TransitionPosition > 0)
                    ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

            base.Draw(gameTime);
        }

        #endregion Update and Draw   
    }
}
