/*
 * Keeps gamepad UI navigation working without a mouse. One persistent instance is created
 * automatically after scene load. Each frame it turns a B press into a click on the cancel button.
 * It also reselects the highest interactable element when nothing active is selected. Otherwise it
 * moves the selection with the D-pad or clicks it with A. A static frame counter makes the work
 * run once per frame even if several instances exist.
 */
using System.Collections.Generic;
using InputSystem.XboxGamepad;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnsureUIIsSelected : MonoBehaviour
{
    /// <summary>
    /// Per-gamepad latch for the left stick. It is set when the squared magnitude goes above 0.3
    /// and cleared once it drops below 0.1.
    /// </summary>
    private Dictionary<int, bool> _stickWasPressed = new Dictionary<int, bool>();

    /// <summary>
    /// Runs automatically after the scene loads. The object is skipped by scene saving and survives
    /// scene changes, and no second copy is made if one is already present.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void MakeSureExists()
    {
        var inst = FindObjectOfType<EnsureUIIsSelected>();
        if (!inst)
        {
            var go = new GameObject("_ensuregoisselected");
            go.hideFlags = HideFlags.DontSave;
            go.AddComponent<EnsureUIIsSelected>();
            DontDestroyOnLoad(go);
        }
    }

    static int lastFrameUpdate = -1;

    private void Update()
    {
        // With more than one instance, only the first Update call in a frame does the work.
        if (lastFrameUpdate == Time.frameCount)
            return;

        lastFrameUpdate = Time.frameCount;

        if (EventSystem.current)
        {
            for (int i = 0; i < GamepadHelper.GamepadCount; i++)
            {
                if (!GamepadHelper.GamepadConnected(i))
                    continue;

                // Do B -> Press the Cancel button
                if (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.B))
                {
                    // Uses whichever UICancelButton FindObjectOfType returns. The click is sent as
                    // a pointer click event, so the Button reacts as it would to a mouse click.
                    // Each connected pad pressing B in the same frame sends its own click.
                    var btn = FindObjectOfType<UICancelButton>();
                    if (btn)
                    {
                        Button button;
                        if ((button = btn.GetComponent<Button>()))
                        {
                            ExecuteEvents.Execute(button.gameObject,
                                new PointerEventData(EventSystem.current),
                                ExecuteEvents.pointerClickHandler);
                        }
                    }
                }
            }

            var system = EventSystem.current;

            // A selection that was deactivated is cleared so that the fallback below picks
            // something visible.
            if (system.currentSelectedGameObject && !system.currentSelectedGameObject.activeInHierarchy)
            {
                system.SetSelectedGameObject(null);
            }

            if (!system.currentSelectedGameObject || !system.currentSelectedGameObject.activeInHierarchy)
            {
                // Do FindObjectsOfType<Selectable>() to find anything to select
                Selectable toSelect = null;
                // Picks the interactable selectable with the highest world Y and skips cancel
                // buttons flagged NoAutoHighlight. The comparison is strict, so on a tie the first
                // one found is kept.
                float topY = float.NegativeInfinity;
                foreach (var selectable in FindObjectsOfType<Selectable>())
                {
                    var cancelButton = selectable.GetComponent<UICancelButton>();
                    if (cancelButton && cancelButton.NoAutoHighlight)
                        continue;
                    if (!selectable.interactable)
                        continue;
                    if (topY < selectable.transform.position.y)
                    {
                        toSelect = selectable;
                        topY = selectable.transform.position.y;
                    }
                }

                if (toSelect)
                {
                    toSelect.Select();
                }
            }
            else
            {
                // current is null when the selected object has no Selectable. In that case the pad
                // loop breaks before any navigation or A press is handled.
                var current = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                for (int i = 0; i < GamepadHelper.GamepadCount; i++)
                {
                    if (!GamepadHelper.GamepadConnected(i))
                        continue;
                    // Updates the latch for this pad. A push above the threshold sets it, and a
                    // return near centre clears it.
                    var joystick = GamepadHelper.GetGamepadStick(i, XboxStick.LeftStick);

                    if (_stickWasPressed.ContainsKey(i) && _stickWasPressed[i])
                    {
                        if (joystick.sqrMagnitude < 0.1f)
                        {
                            _stickWasPressed[i] = false;
                        }

                        joystick = Vector2.zero;
                    }
                    else if (joystick.sqrMagnitude > 0.3f)
                    {
                        _stickWasPressed[i] = true;
                        joystick = joystick.normalized;
                    }

                    joystick = Vector2.zero;

                    // Each axis is -1, 0 or 1, and pressing opposite directions together cancels
                    // to 0.
                    var vertical = (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.DPadUp) ? 1 : 0) +
                                   (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.DPadDown) ? -1 : 0);
                    var horizontal = (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.DPadRight) ? 1 : 0) +
                                     (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.DPadLeft) ? -1 : 0);

                    if (!current)
                        break;

                    Selectable toSelect = null;

                    if (vertical > 0)
                    {
                        toSelect = current.FindSelectableOnUp();
                    }
                    else if (vertical < 0)
                    {
                        toSelect = current.FindSelectableOnDown();
                    }

                    // Horizontal is checked after vertical and overwrites its result. A diagonal
                    // press therefore uses only the left or right neighbour, even when that
                    // neighbour is missing.
                    if (horizontal > 0)
                    {
                        toSelect = current.FindSelectableOnRight();
                    }
                    else if (horizontal < 0)
                    {
                        toSelect = current.FindSelectableOnLeft();
                    }

                    // The first pad that moves the selection ends the loop, so other pads cannot
                    // move it again this frame. A is only handled when this pad produced no move.
                    if (toSelect)
                    {
                        toSelect.Select();
                        break;
                    }
                    else
                    {
                        // Invoke on click of button
                        if (GamepadHelper.GetGamepadButtonPressed(i, XboxButton.A))
                        {
                            ExecuteEvents.Execute(current.gameObject,
                                new PointerEventData(EventSystem.current),
                                ExecuteEvents.pointerClickHandler);
                            // Returns after one click so that a second pad pressing A in the same
                            // frame does not click again.
                            return;
                        }
                    }
                }
            }
        }
    }
}
