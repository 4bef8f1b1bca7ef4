#region using

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once a frame and answers the questions the screens
    /// ask ("did someone select the menu entry?"). Gamepad i is player i; the keyboard is player
    /// One, with Space as A, Escape as B, Enter as Start, Backspace as Back, X and Y as X and Y,
    /// the arrow keys as the d-pad, and Left and Right also as the shoulder buttons.
    /// </summary>
    /// <remarks>
    /// A query given a controlling player answers for that player only; given null it answers for
    /// any player and reports in playerIndex which one. Menu and screen queries answer a new
    /// press (down this frame, up the last); IsPlayerLeft, IsPlayerRight and IsPlayerFire answer
    /// while held.
    /// </remarks>
    public class InputState
    {
        #region Fields

        const int MaxInputs = 4;

        /// <summary>
        /// Only entry 0 (player One) is read; the other players have no keyboard, so theirs stay
        /// empty.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// Set once a pad has been seen connected, so a pad that is now missing was unplugged.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        readonly KeyboardState[] lastKeyboardStates;
        readonly GamePadState[] lastGamePadStates;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];
            GamePadWasConnected = new bool[MaxInputs];

            lastKeyboardStates = new KeyboardState[MaxInputs];
            lastGamePadStates = new GamePadState[MaxInputs];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard and gamepads.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                lastKeyboardStates[i] = CurrentKeyboardStates[i];
                lastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }

            CurrentKeyboardStates[(int)PlayerIndex.One] = Keyboard.GetState();
        }

        /// <summary>
        /// Up arrow, d-pad up or left stick up.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Down arrow, d-pad down or left stick down.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Space or A.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape or B.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape or B, as IsMenuCancel.
        /// </summary>
        public bool IsBack(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsMenuCancel(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Left arrow or left shoulder.
        /// </summary>
        public bool IsHighScoresLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftShoulder, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Right arrow or right shoulder.
        /// </summary>
        public bool IsHighScoresRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.RightShoulder, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Space or A, as IsMenuSelect.
        /// </summary>
        public bool IsJoinGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsMenuSelect(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Space or A, as IsMenuSelect.
        /// </summary>
        public bool IsStartGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsMenuSelect(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Enter or Start, as IsPauseGame.
        /// </summary>
        public bool IsStartNewGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsPauseGame(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Enter or Start.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsPauseGame(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Enter or Start.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Enter or Start, as IsPauseGame.
        /// </summary>
        public bool IsResumeGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsPauseGame(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, Backspace, B or Back: the main menu takes a joined player's press as leaving.
        /// </summary>
        public bool IsLeaveGameSession(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Backspace or Back.
        /// </summary>
        public bool IsLeaveGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, Backspace, B or Back, as IsLeaveGameSession: the main menu takes the press
        /// as quitting when the player was not in the game.
        /// </summary>
        public bool IsQuitGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsLeaveGameSession(controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Y.
        /// </summary>
        public bool IsShowHighScores(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Y, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Y, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// X.
        /// </summary>
        public bool IsShowOptions(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Left arrow, d-pad left or left stick left, while held.
        /// </summary>
        public bool IsPlayerLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsKeyDown(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsButtonDown(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsButtonDown(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Right arrow, d-pad right or left stick right, while held.
        /// </summary>
        public bool IsPlayerRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsKeyDown(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsButtonDown(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsButtonDown(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Space or A, while held: the player's bullets keep their own fire rate.
        /// </summary>
        public bool IsPlayerFire(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsKeyDown(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsButtonDown(Buttons.A, controllingPlayer, out playerIndex);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A key that is down this frame and was up the last.
        /// </summary>
        bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return CurrentKeyboardStates[i].IsKeyDown(key) &&
                       lastKeyboardStates[i].IsKeyUp(key);
            }

            // Accept input from any player.
            return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A button that is down this frame and was up the last.
        /// </summary>
        bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) &&
                       lastGamePadStates[i].IsButtonUp(button);
            }

            // Accept input from any player.
            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A key that is down this frame.
        /// </summary>
        bool IsKeyDown(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                return CurrentKeyboardStates[(int)playerIndex].IsKeyDown(key);
            }

            // Accept input from any player.
            return IsKeyDown(key, PlayerIndex.One, out playerIndex) ||
                   IsKeyDown(key, PlayerIndex.Two, out playerIndex) ||
                   IsKeyDown(key, PlayerIndex.Three, out playerIndex) ||
                   IsKeyDown(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A button that is down this frame.
        /// </summary>
        bool IsButtonDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                return CurrentGamePadStates[(int)playerIndex].IsButtonDown(button);
            }

            // Accept input from any player.
            return IsButtonDown(button, PlayerIndex.One, out playerIndex) ||
                   IsButtonDown(button, PlayerIndex.Two, out playerIndex) ||
                   IsButtonDown(button, PlayerIndex.Three, out playerIndex) ||
                   IsButtonDown(button, PlayerIndex.Four, out playerIndex);
        }

        #endregion
    }
}
