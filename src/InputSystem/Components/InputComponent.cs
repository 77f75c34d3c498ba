using InputSystem.Keybinds;
using UnityEngine;

namespace InputSystem.Components
{
    /// <summary>
    /// A character's source of input. While ShouldFreeze is set a device reports nothing to the
    /// character; ReadButton/ReadVector still read it, for menus such as the dialogue window.
    /// </summary>
    public abstract class InputComponent : MonoBehaviour
    {
        public bool ShouldFreeze { get; set; }

        public abstract bool IsConnected { get; }

        public abstract bool GetButtonPressed(Keybind bind);

        public abstract Vector2 GetVector(Keybind bind);

        public virtual bool ReadButton(Keybind bind) => false;

        public virtual Vector2 ReadVector(Keybind bind) => Vector2.zero;
    }

    /// <summary>
    /// A human's device: reports through Read* unless frozen.
    /// </summary>
    public abstract class DeviceInputComponent : InputComponent
    {
        public override bool GetButtonPressed(Keybind bind) => !ShouldFreeze && ReadButton(bind);

        public override Vector2 GetVector(Keybind bind) => ShouldFreeze ? Vector2.zero : ReadVector(bind);
    }
}
