namespace InputSystem.Keybinds
{
    /// <summary>
    /// One action a character can be asked for; compared by reference.
    /// </summary>
    public class Keybind
    {
        public readonly string Name;
        public readonly BindType Type;

        public Keybind(string name, BindType type)
        {
            Name = name;
            Type = type;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The actions, as the tutorial names them: Left Stick move, Right Stick aim, Left Bumper
    /// dash, Right Trigger sword, Right Bumper cast, X/Y/B attune Fire/Water/Earth, Left Trigger
    /// switch weapons, A confirm or use, Start pause.
    /// </summary>
    public static class Keybinds
    {
        public static class Move { public static readonly Keybind Bind = new Keybind("Move", BindType.Vector); }
        public static class Aim { public static readonly Keybind Bind = new Keybind("Aim", BindType.Vector); }
        public static class Dash { public static readonly Keybind Bind = new Keybind("Dash", BindType.Button); }
        public static class LightAttack { public static readonly Keybind Bind = new Keybind("LightAttack", BindType.Button); }
        public static class HeavyAttack { public static readonly Keybind Bind = new Keybind("HeavyAttack", BindType.Button); }
        public static class AttuneFire { public static readonly Keybind Bind = new Keybind("AttuneFire", BindType.Button); }
        public static class AttuneWater { public static readonly Keybind Bind = new Keybind("AttuneWater", BindType.Button); }
        public static class AttuneEarth { public static readonly Keybind Bind = new Keybind("AttuneEarth", BindType.Button); }
        public static class SwitchWeapon { public static readonly Keybind Bind = new Keybind("SwitchWeapon", BindType.Button); }
        public static class Confirm { public static readonly Keybind Bind = new Keybind("Confirm", BindType.Button); }
        public static class Pause { public static readonly Keybind Bind = new Keybind("Pause", BindType.Button); }
    }
}
