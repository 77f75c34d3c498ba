/*
 * Reads an Xbox-style gamepad at GamepadIndex as a player's input device. The instance members
 * delegate to the static Button and Vector methods, so any pad can be polled by index without a
 * component. Freezing is handled in DeviceInputComponent, which passes these readings through only
 * when not frozen. A disconnected pad, or a bind with no mapping, reads as released or zero.
 */
using InputSystem.Components;
using InputSystem.Keybinds;
using InputSystem.XboxGamepad;
using UnityEngine;

/// <summary>
/// Gamepad player: left stick move, right stick aim, LB dash, RT sword, RB cast, X/Y/B attune
/// Fire/Water/Earth, LT switch weapons, A confirm/use, Start pause.
/// </summary>
public class GamepadInputComponent : DeviceInputComponent
{
    public int GamepadIndex;

    public override bool IsConnected => GamepadHelper.GamepadConnected(GamepadIndex);

    public override bool ReadButton(Keybind bind) => Button(GamepadIndex, bind);

    public override Vector2 ReadVector(Keybind bind) => Vector(GamepadIndex, bind);

    public static bool Button(int pad, Keybind bind)
    {
        if (!GamepadHelper.GamepadConnected(pad))
            return false;
        // Binds are matched by object identity, so only the exact shared Keybinds instances map to
        // a control. The analog triggers count as pressed above half travel.
        if (ReferenceEquals(bind, Keybinds.HeavyAttack.Bind))
            return GamepadHelper.GetGamepadTrigger(pad, XboxTrigger.RightTrigger) > 0.5f;
        if (ReferenceEquals(bind, Keybinds.SwitchWeapon.Bind))
            return GamepadHelper.GetGamepadTrigger(pad, XboxTrigger.LeftTrigger) > 0.5f;
        XboxButton button;
        // Every other bind maps to one digital button; a bind not listed here returns false.
        if (ReferenceEquals(bind, Keybinds.LightAttack.Bind)) button = XboxButton.RightBumper;
        else if (ReferenceEquals(bind, Keybinds.Dash.Bind)) button = XboxButton.LeftBumper;
        else if (ReferenceEquals(bind, Keybinds.AttuneFire.Bind)) button = XboxButton.X;
        else if (ReferenceEquals(bind, Keybinds.AttuneWater.Bind)) button = XboxButton.Y;
        else if (ReferenceEquals(bind, Keybinds.AttuneEarth.Bind)) button = XboxButton.B;
        else if (ReferenceEquals(bind, Keybinds.Confirm.Bind)) button = XboxButton.A;
        else if (ReferenceEquals(bind, Keybinds.Pause.Bind)) button = XboxButton.Start;
        else return false;
        return GamepadHelper.GetGamepadButton(pad, button);
    }

    public static Vector2 Vector(int pad, Keybind bind)
    {
        if (!GamepadHelper.GamepadConnected(pad))
            return Vector2.zero;
        if (ReferenceEquals(bind, Keybinds.Move.Bind))
            return Vector2.ClampMagnitude(GamepadHelper.GetGamepadStick(pad, XboxStick.LeftStick), 1);
        if (ReferenceEquals(bind, Keybinds.Aim.Bind))
            return Vector2.ClampMagnitude(GamepadHelper.GetGamepadStick(pad, XboxStick.RightStick), 1);
        return Vector2.zero;
    }
}
