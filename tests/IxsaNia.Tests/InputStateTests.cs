/*
 * Tests InputState with no game running: each test writes keyboard and gamepad states into the
 * arrays directly and then asks the menu and gameplay queries about them. A query given a player
 * checks only that player's slot, while a null player checks every slot and reports the one that
 * matched through the out parameter.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IxsaNia.Tests
{
    public class InputStateTests
    {
        /// <summary>
        /// A pad state with both sticks centred, both triggers released and only the given buttons
        /// down.
        /// </summary>
        static GamePadState Pad(Buttons buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        [Fact]
        public void MenuQueriesAnswerANewPressAndMovementAnswersWhileHeld()
        {
            InputState input = new InputState();
            PlayerIndex p;
            KeyboardState keys = new KeyboardState(Keys.Space, Keys.Up, Keys.Left);
            input.CurrentKeyboardStates[0] = keys;
            // Slot 1 is PlayerIndex.Two, so this pad belongs to player Two.
            input.CurrentGamePadStates[1] = Pad(Buttons.A | Buttons.DPadDown);

            // A fresh InputState starts with nothing pressed as its last state, so every key and
            // button here is a new press.
            Assert.True(input.IsMenuSelect(PlayerIndex.One, out p));
            Assert.True(input.IsMenuUp(null));
            Assert.True(input.IsMenuDown(PlayerIndex.Two));

            // The next frame: Update makes these states the last ones; the same keys are still held.
            input.Update();
            // Setting the same states again after Update makes the last and current states equal,
            // so every input now counts as held rather than newly pressed.
            input.CurrentKeyboardStates[0] = keys;
            input.CurrentGamePadStates[1] = Pad(Buttons.A | Buttons.DPadDown);

            // Menu queries now fail because nothing is newly pressed, while fire and left still
            // pass because they check only whether the input is down.
            Assert.False(input.IsMenuSelect(PlayerIndex.One, out p));
            Assert.False(input.IsMenuUp(null));
            Assert.False(input.IsMenuDown(PlayerIndex.Two));
            Assert.False(input.IsMenuSelect(PlayerIndex.Two, out p));
            Assert.True(input.IsPlayerFire(PlayerIndex.One, out p));
            Assert.True(input.IsPlayerFire(PlayerIndex.Two, out p));
            Assert.True(input.IsPlayerLeft(PlayerIndex.One, out p));
        }

        [Fact]
        public void AnyPlayerQueryReportsWhoPressedAndAGivenPlayerIgnoresTheOthers()
        {
            InputState input = new InputState();
            PlayerIndex p;
            // Slot 2 is PlayerIndex.Three.
            input.CurrentGamePadStates[2] = Pad(Buttons.A);

            Assert.True(input.IsJoinGame(null, out p));
            Assert.Equal(PlayerIndex.Three, p);
            // A query for player One ignores pad Three, although a null query found it.
            Assert.False(input.IsJoinGame(PlayerIndex.One, out p));
            Assert.True(input.IsJoinGame(PlayerIndex.Three, out p));

            // The keyboard is player One.
            input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Enter);
            Assert.True(input.IsPauseGame(null, out p));
            Assert.Equal(PlayerIndex.One, p);
            // This overload of IsPauseGame has no out parameter, and it does not read player Two's
            // pad as the keyboard.
            Assert.False(input.IsPauseGame(PlayerIndex.Two));
        }

        [Fact]
        public void LeaveAndQuitShareEscapeBackspaceBAndBack()
        {
            PlayerIndex leaver, quitter;
            // Keys.Back is Backspace; a fresh InputState for each key makes every press a new one.
            foreach (Keys key in new[] { Keys.Escape, Keys.Back })
            {
                InputState input = new InputState();
                input.CurrentKeyboardStates[0] = new KeyboardState(key);
                Assert.True(input.IsLeaveGameSession(null, out leaver));
                Assert.True(input.IsQuitGame(null, out quitter));
                Assert.Equal(PlayerIndex.One, leaver);
                Assert.Equal(PlayerIndex.One, quitter);
            }
            foreach (Buttons button in new[] { Buttons.B, Buttons.Back })
            {
                InputState input = new InputState();
                // Slot 3 is PlayerIndex.Four.
                input.CurrentGamePadStates[3] = Pad(button);
                Assert.True(input.IsLeaveGameSession(null, out leaver));
                Assert.True(input.IsQuitGame(null, out quitter));
                Assert.Equal(PlayerIndex.Four, leaver);
                Assert.Equal(PlayerIndex.Four, quitter);
            }
        }
    }
}
