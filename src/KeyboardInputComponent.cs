/*
 * Answers a character's input queries from the keyboard through Unity's Input.GetKey. Buttons come
 * from a table of keys per action, and the Move and Aim vectors come from four keys each.
 * Everything reports whether a key is held; no press edge is computed here.
 */
using System.Collections.Generic;
using InputSystem.Components;
using InputSystem.Keybinds;
using UnityEngine;

/// <summary>
/// Keyboard player: WASD move, arrows aim, K sword, J cast, Space dash, Z/X/C attune
/// Fire/Water/Earth, Q switch weapons, E or Return confirm/use, Escape pause.
/// </summary>
public class KeyboardInputComponent : DeviceInputComponent
{
    /// <summary>
    /// Keyed by Keybind reference. Move and Aim are absent, so Button returns false for them, and
    /// an action with several keys fires if any of them is held.
    /// </summary>
    private static readonly Dictionary<Keybind, KeyCode[]> Buttons = new Dictionary<Keybind, KeyCode[]>
    {
        { Keybinds.LightAttack.Bind, new[] { KeyCode.J } },
        { Keybinds.HeavyAttack.Bind, new[] { KeyCode.K } },
        { Keybinds.Dash.Bind, new[] { KeyCode.Space } },
        { Keybinds.AttuneFire.Bind, new[] { KeyCode.Z } },
        { Keybinds.AttuneWater.Bind, new[] { KeyCode.X } },
        { Keybinds.AttuneEarth.Bind, new[] { KeyCode.C } },
        { Keybinds.SwitchWeapon.Bind, new[] { KeyCode.Q } },
        { Keybinds.Confirm.Bind, new[] { KeyCode.E, KeyCode.Return } },
        { Keybinds.Pause.Bind, new[] { KeyCode.Escape } },
    };

    public override bool IsConnected => true;

    public override bool ReadButton(Keybind bind) => Button(bind);

    public override Vector2 ReadVector(Keybind bind) => Vector(bind);

    public static bool Button(Keybind bind)
    {
        if (Buttons.TryGetValue(bind, out var keys))
        {
            foreach (var key in keys)
            {
                if (Input.GetKey(key))
                    return true;
            }
        }
        return false;
    }

    public static Vector2 Vector(Keybind bind)
    {
        if (ReferenceEquals(bind, Keybinds.Move.Bind))
            return Axis(KeyCode.A, KeyCode.D, KeyCode.S, KeyCode.W);
        if (ReferenceEquals(bind, Keybinds.Aim.Bind))
            return Axis(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow);
        return Vector2.zero;
    }

    private static Vector2 Axis(KeyCode left, KeyCode right, KeyCode down, KeyCode up)
    {
        // Opposite keys cancel out. With D and W held the raw vector is (1, 1), and normalizing
        // gives about (0.707, 0.707), so diagonals are no faster. With no key held the zero vector
        // stays zero.
        var v = new Vector2((Input.GetKey(right) ? 1 : 0) - (Input.GetKey(left) ? 1 : 0),
            (Input.GetKey(up) ? 1 : 0) - (Input.GetKey(down) ? 1 : 0));
        return v.normalized;
    }
}
