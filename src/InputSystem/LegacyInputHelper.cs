using UnityEngine;
using XInputDotNetPure;
using System;

#region Type
namespace InputSystem
{
    public enum BindType
    {
        Button,     //Button can be pressed or up
        Float,      //Float value, may not be used
        Vector      //2D vector, needs an inputX and an inputY
    }
    public enum InputType
    {
        KeyboardMouse,
        XboxGamepad,
        Count,
        /// <summary>
        /// Invalid comes after Count, so it stays outside the 0 to Count range of devices.
        /// </summary>
        Invalid
    }
}
#endregion
