/*
 * Declares enums for button states, dead-zone modes and gamepad player indices.
 */
namespace XInputDotNetPure
{
    public enum ButtonState
    {
        Pressed,
        Released
    }

    public enum GamePadDeadZone
    {
        Circular,
        IndependentAxes,
        None
    }

    public enum PlayerIndex
    {
        /// <summary>
        /// One is zero, so each member's value is one less than its player number.
        /// </summary>
        One,
        Two,
        Three,
        Four
    }
}
