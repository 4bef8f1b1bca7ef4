using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace IxsaNia.Tests
{
    /// <summary>
    /// Fades driven by frames of 30 ms, as on a machine that draws at about 33 frames a second:
    /// the last frame of a fade then ends past the fade's time.
    /// </summary>
    [Collection("Game")]
    public class FadeTests
    {
        readonly GameFixture fixture;

        public FadeTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.03));

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void TheNextPlayersLivesFadeInToFullAlpha()
        {
            fixture.Run(() =>
            {
                GameLevelManager level = fixture.StartGame();
                Game1 game = fixture.Game;
                // Pad two joins the level, as GameplayScreen takes a join.
                game.Players.SetPlayerPosition(1);
                game.Players.AddPlayer(PlayerIndex.Two);
                game.GameplayStateManager.AddPlayer(1);
                level.scoreComponent.AddPlayer(1);
                List<AutomatedSprite> lives = Field<List<AutomatedSprite>>(level.PlayerLives, "player2LivesList");
                Assert.NotEmpty(lives);

                // Player one's lives show for 2 s and fade out, player two's fade in over 0.5 s
                // and then show.
                for (int i = 0; i < 107; i++)
                    level.PlayerLives.Update(frame);
                Assert.All(lives, life => Assert.Equal(255, life.Colour.A));
            });
        }

        [Fact]
        public void ThePopOutAliensBubbleAndTextFadeInToFullAlpha()
        {
            fixture.Run(() =>
            {
                GameLevelManager level = fixture.StartGame();
                PopOutAlien alien = level.PopOutAlien;
                while (Field<bool>(alien, "isActive"))
                    alien.Update(frame);

                // 0.1 s to come on, then 0.4 s for the bubble to fade in, and 0.5 s held.
                alien.Start("NICE!", false);
                for (int i = 0; i < 20; i++)
                    alien.Update(frame);
                Assert.Equal("SpeechOn", Field<object>(alien, "currentState").ToString());
                Assert.Equal(255, Field<AutomatedSprite>(alien, "speechBubbleSprite").Colour.A);
                Assert.Equal(255, Field<AutomatedSprite>(alien, "fontSprite").Colour.A);
            });
        }
    }
}
