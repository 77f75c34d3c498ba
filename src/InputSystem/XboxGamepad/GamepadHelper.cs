/*
 * Polls up to four XInput pads at most once per Unity frame and answers held, newly pressed, stick
 * and trigger queries from that snapshot. Every public query goes through State. On the first call
 * in a new frame, State moves each pad's current state into Previous and reads fresh ones, so all
 * callers in that frame see the same states. A press is the difference between those two
 * snapshots. A disconnected pad reads as nothing held, a zero stick and a zero trigger.
 */
using UnityEngine;
using XInputDotNetPure;

namespace InputSystem.XboxGamepad
{
    /// <summary>
    /// Only digital buttons; triggers and sticks are read through GetGamepadTrigger and
    /// GetGamepadStick.
    /// </summary>
    public enum XboxButton
    {
        A,
        B,
        X,
        Y,
        Start,
        Back,
        LeftBumper,
        RightBumper,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight
    }

    /// <summary>
    /// Reads the pads once a frame; a press is seen on the frame the button goes down, by every
    /// caller in that frame.
    /// </summary>
    public static class GamepadHelper
    {
        /// <summary>
        /// This fixes the size of both state arrays, so a pad index must lie in 0 to 3 or the array
        /// access in State throws.
        /// </summary>
        public static int GamepadCount => 4;

        private static readonly GamePadState[] Current = new GamePadState[GamepadCount];
        private static readonly GamePadState[] Previous = new GamePadState[GamepadCount];
        /// <summary>
        /// Starts at -1, which matches no frame count, so the first query always polls.
        /// </summary>
        private static int _frame = -1;

        private static GamePadState State(int index, bool previous = false)
        {
            if (_frame != Time.frameCount)
            {
                _frame = Time.frameCount;
                for (int i = 0; i < Current.Length; i++)
                {
                    Previous[i] = Current[i];
                    Current[i] = GamePad.GetState((PlayerIndex)i);
                }
            }
            return previous ? Previous[index] : Current[index];
        }

        public static bool GamepadConnected(int index) => State(index).IsConnected;

        public static bool GetGamepadButton(int index, XboxButton button) => Held(State(index), button);

        /// <summary>
        /// The button is down in this frame's snapshot and up in the one polled before it. Polls
        /// happen only on frames with a query, so Previous is the last frame that was polled.
        /// </summary>
        public static bool GetGamepadButtonPressed(int index, XboxButton button) =>
            Held(State(index), button) && !Held(State(index, true), button);

        private static bool Held(GamePadState s, XboxButton button)
        {
            if (!s.IsConnected)
                return false;
            switch (button)
            {
                case XboxButton.A: return s.Buttons.A == ButtonState.Pressed;
                case XboxButton.B: return s.Buttons.B == ButtonState.Pressed;
                case XboxButton.X: return s.Buttons.X == ButtonState.Pressed;
                case XboxButton.Y: return s.Buttons.Y == ButtonState.Pressed;
                case XboxButton.Start: return s.Buttons.Start == ButtonState.Pressed;
                case XboxButton.Back: return s.Buttons.Back == ButtonState.Pressed;
                case XboxButton.LeftBumper: return s.Buttons.LeftShoulder == ButtonState.Pressed;
                case XboxButton.RightBumper: return s.Buttons.RightShoulder == ButtonState.Pressed;
                case XboxButton.DPadUp: return s.DPad.Up == ButtonState.Pressed;
                case XboxButton.DPadDown: return s.DPad.Down == ButtonState.Pressed;
                case XboxButton.DPadLeft: return s.DPad.Left == ButtonState.Pressed;
                case XboxButton.DPadRight: return s.DPad.Right == ButtonState.Pressed;
            }
            return false;
        }

        public static Vector2 GetGamepadStick(int index, XboxStick stick)
        {
            var s = State(index);
            if (!s.IsConnected)
                return Vector2.zero;
            // Any stick value other than RightStick reads the left stick; the next line then turns
            // None into zero.
            var v = stick == XboxStick.RightStick ? s.ThumbSticks.Right : s.ThumbSticks.Left;
            return stick == XboxStick.None ? Vector2.zero : new Vector2(v.X, v.Y);
        }

        public static float GetGamepadTrigger(int index, XboxTrigger trigger)
        {
            var s = State(index);
            if (!s.IsConnected)
                return 0;
            return trigger == XboxTrigger.LeftTrigger ? s.Triggers.Left : trigger == XboxTrigger.RightTrigger ? s.Triggers.Right : 0;
        }
    }
}
