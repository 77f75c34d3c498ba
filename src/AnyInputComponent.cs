/*
 * Gives the debug player input from every device at once and always reports itself as connected. A
 * button counts as pressed if the keyboard or any gamepad has it down.
 */
using InputSystem.Components;
using InputSystem.Keybinds;
using InputSystem.XboxGamepad;
using UnityEngine;

/// <summary>
/// The debug player's input: the keyboard or any connected gamepad.
/// </summary>
public class AnyInputComponent : DeviceInputComponent
{
    public override bool IsConnected => true;

    public override bool ReadButton(Keybind bind)
    {
        if (KeyboardInputComponent.Button(bind))
            return true;
        for (int i = 0; i < GamepadHelper.GamepadCount; i++)
        {
            if (GamepadInputComponent.Button(i, bind))
                return true;
        }
        return false;
    }

    public override Vector2 ReadVector(Keybind bind)
    {
        var v = KeyboardInputComponent.Vector(bind);
        // The keyboard wins; otherwise the first gamepad with a non-zero vector is used. For
        // example, if pad 0 reads zero and pad 1 reads (0.5, 0), the result is (0.5, 0).
        for (int i = 0; i < GamepadHelper.GamepadCount && v == Vector2.zero; i++)
        {
            v = GamepadInputComponent.Vector(i, bind);
        }
        return v;
    }
}
