// Stand-in for the XInputDotNetPure gamepad library (its enums are in src/XInputDotNetPure): no
// pad is connected unless the host or a test connects one and sets what it holds.
namespace XInputDotNetPure
{
    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Start, Back, LeftShoulder, RightShoulder;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public float X, Y;
        }

        public StickValue Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        private static readonly GamePadState[] States = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex playerIndex) => States[(int)playerIndex];

        /// <summary>Plugs a pad in with nothing held, or unplugs it (stand-in only).</summary>
        public static void Connect(PlayerIndex playerIndex, bool connected = true)
        {
            var released = ButtonState.Released;
            States[(int)playerIndex] = new GamePadState
            {
                IsConnected = connected,
                Buttons = new GamePadButtons
                {
                    A = released, B = released, X = released, Y = released, Start = released, Back = released,
                    LeftShoulder = released, RightShoulder = released,
                },
                DPad = new GamePadDPad { Up = released, Down = released, Left = released, Right = released },
            };
        }

        /// <summary>Replaces what a pad holds (stand-in only).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state) => States[(int)playerIndex] = state;
    }
}
