using System;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using Microsoft.Xna.Framework;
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
