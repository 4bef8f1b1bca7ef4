using System;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IxsaNia.Tests
{
    [Collection("Game")]
    public class GameStateManagementTests
    {
        readonly GameFixture fixture;

        public GameStateManagementTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Gamepad pad presses the button for one frame: the top screen reads it as the screen
        /// manager would hand it over, then the game runs a tick.
        /// </summary>
        void PadPress(PlayerIndex pad, Buttons button)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[(int)pad] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            fixture.Top.HandleInput(input);
            fixture.Step();
        }

        [Fact]
        public void WhenTheUnreadyPlayerLeavesTheReadyOneStartsAndControlsTheGame()
        {
            fixture.Run(() =>
            {
                fixture.BackToMainMenu();
                fixture.Game.Options.GameType = GameplayStateManager.EnumGameType.Normal;
                // Pads Two and Three join, Two is ready, Three leaves: the game starts at once.
                PadPress(PlayerIndex.Two, Buttons.A);
                PadPress(PlayerIndex.Three, Buttons.A);
                PadPress(PlayerIndex.Two, Buttons.Start);
                PadPress(PlayerIndex.Three, Buttons.B);
                try
                {
                    Assert.True(fixture.Until(() => fixture.Top is GameplayScreen, 15), "No level started");
                    Assert.True(fixture.Game.Players.IsActivePlayer(1));
                    Assert.False(fixture.Game.Players.IsActivePlayer(0));
                    Assert.Equal(PlayerIndex.Two, fixture.Top.ControllingPlayer);
                }
                finally
                {
                    // Pad Two pauses once the level has run a second, leaves and confirms.
                    if (fixture.Until(() => fixture.Top is GameplayScreen, 15))
                    {
                        fixture.Frames(1.5);
                        PadPress(PlayerIndex.Two, Buttons.Start);
                        fixture.Frames(0.6);
                        PadPress(PlayerIndex.Two, Buttons.Back);
                        fixture.Frames(0.3);
                        PadPress(PlayerIndex.Two, Buttons.A);
                    }
                    fixture.BackToMainMenu();
                }
            });
        }

        /// <summary>
        /// Start on the pad of a player whose ship is exploding, early on level one, while players
        /// may still join: the player is in the game already, so no new lives are handed out.
        /// </summary>
        [Fact]
        public void AnExplodingPlayerPressingStartDoesNotJoinAgain()
        {
            fixture.Run(() =>
            {
                fixture.Game.Options.GameType = GameplayStateManager.EnumGameType.Normal;
                GameLevelManager level = fixture.StartGame();
                try
                {
                    Players players = fixture.Game.Players;
                    players.HandleCollision(players.GetPlayerForPlayerIndex(0));
                    int lives = fixture.Game.GameplayStateManager.GetNumLivesRemaining(0);
                    Assert.False(players.IsActivePlayer(0));
                    PadPress(PlayerIndex.One, Buttons.Start);
                    Assert.Equal(lives, fixture.Game.GameplayStateManager.GetNumLivesRemaining(0));
                }
                finally
                {
                    fixture.BackToMainMenu();
                }
            });
        }

        [Fact]
        public void AOneButtonMessageBoxPutsItsButtonBelowTheMessageWhicheverButtonItIs()
        {
            fixture.Run(() =>
            {
                fixture.BackToMainMenu();
                ScreenManager manager = fixture.Game.Components.OfType<ScreenManager>().Single();
                Type boxType = typeof(ScreenManager).Assembly.GetType("GameStateManagement.NewMessageBoxScreen");
                GameScreen aBox = (GameScreen)Activator.CreateInstance(boxType, "SAVED", "OK", null, true, false);
                GameScreen bBox = (GameScreen)Activator.CreateInstance(boxType, "SAVED", null, "OK", false, true);
                manager.AddScreen(aBox, null);
                manager.AddScreen(bBox, null);
                try
                {
                    // Draw lays the box out.
                    fixture.Frames(1.1);
                    Func<GameScreen, string, Vector2> field = (box, name) =>
                        (Vector2)boxType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    Assert.Equal(field(aBox, "aButtonPos").Y, field(bBox, "bButtonPos").Y);
                    Assert.Equal(field(aBox, "aMessagePos").Y, field(bBox, "bMessagePos").Y);
                }
                finally
                {
                    manager.RemoveScreen(aBox);
                    manager.RemoveScreen(bBox);
                }
            });
        }
    }
}
