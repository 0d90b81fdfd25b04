using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LevelPipelineContent
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once a frame and answers the menu questions. Every
    /// question is about a new press: true on the frame a key or button goes down, not while it is
    /// held.
    /// </summary>
    /// <remarks>
    /// Keyboard: arrow keys move, Enter or Space selects, Escape cancels and pauses. Gamepad: D-pad
    /// or left stick moves, A selects, B or Back cancels, Start or Back pauses. Only these keys are
    /// read here, because other keys drive a stand-in pad that arrives through GamePad.GetState.
    /// A non-null controllingPlayer reads only that player's keyboard and pad; null reads all four
    /// and reports the first that pressed.
    /// </remarks>
    public class InputState
    {
        #region Fields

        const int MaxInputs = 4;

        public KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// True for each pad that has been connected at some time, so that unplugging it can pause
        /// the game while a keyboard player with no pad is left alone.
        /// </summary>
        public bool[] GamePadWasConnected = new bool[MaxInputs];

        #endregion

        #region Update

        /// <summary>
        /// Keeps last frame's states and reads the new ones. The one keyboard answers for every
        /// player index.
        /// </summary>
        public void Update()
        {
            KeyboardState keyboardState = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        #endregion

        #region Menu Questions

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex,
                new Keys[] { Keys.Enter, Keys.Space }, new Buttons[] { Buttons.A });
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex,
                new Keys[] { Keys.Escape }, new Buttons[] { Buttons.B, Buttons.Back });
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(controllingPlayer, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(controllingPlayer, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(controllingPlayer, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(controllingPlayer, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex,
                new Keys[] { Keys.Escape }, new Buttons[] { Buttons.Start, Buttons.Back });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A direction: one key, or the D-pad button, or the stick tilted past MonoGame's dead zone
        /// (the stick directions are virtual buttons of GamePadState).
        /// </summary>
        bool IsNewPress(PlayerIndex? controllingPlayer, Keys key, Buttons dPad, Buttons stick)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, new Keys[] { key }, new Buttons[] { dPad, stick });
        }

        /// <summary>
        /// True if the player (or, for null, any player, the first in index order) pressed one of
        /// the keys or buttons this frame that was up last frame. playerIndex tells which player.
        /// </summary>
        bool IsNewPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, Keys[] keys, Buttons[] buttons)
        {
            int first = controllingPlayer.HasValue ? (int)controllingPlayer.Value : 0;
            int last = controllingPlayer.HasValue ? first : MaxInputs - 1;

            for (int i = first; i <= last; i++)
            {
                playerIndex = (PlayerIndex)i;

                foreach (Keys key in keys)
                {
                    if (CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key))
                        return true;
                }

                foreach (Buttons button in buttons)
                {
                    if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                        return true;
                }
            }

            playerIndex = (PlayerIndex)first;
            return false;
        }

        #endregion
    }
}
