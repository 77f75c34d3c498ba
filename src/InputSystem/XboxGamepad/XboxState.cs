/*
 * Declares enums naming a gamepad's sticks and triggers, each starting with None.
 */
using UnityEngine;
using XInputDotNetPure;

namespace InputSystem.XboxGamepad
{
    public enum XboxStick
    {
        /// <summary>
        /// None takes the default value zero, so an unset field reads as None.
        /// </summary>
        None,
        LeftStick,
        RightStick,
        Count
    }

    public enum XboxTrigger
    {
        None,
        LeftTrigger,
        RightTrigger,
        Count
    }
}
