/*
 * Drives the dialogue window as coroutines that the dialogue code yields on. DisplayText shows a
 * line and waits until Confirm is newly pressed. DisplayResponses fills in one button per response
 * and hides the unused ones. It then moves the selection with vertical stick flicks until Confirm
 * or a button click picks one, and invokes that response's callback. Input is polled each frame
 * from whichever InputComponent was assigned. Confirm presses and stick movements count only on
 * the frame they start, based on the last reading held in the private fields.
 */
using System.Collections;
using System.Collections.Generic;
using InputSystem.Components;
using InputSystem.Keybinds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dialogue
{
    /// <summary>
    /// The dialogue window: a text box with the speaker's portrait and a list of response
    /// buttons, driven by the starter's input (Confirm advances or picks, Move up/down chooses).
    /// </summary>
    public class DialogueUIManager : SingletonBehavior<DialogueUIManager>
    {
        public GameObject TextWindow;
        public TextMeshProUGUI Text;
        public Image Portrait;
        public GameObject ResponseWindow;
        public List<Button> ResponseButtons;

        public InputComponent Input { get; set; }

        /// <summary>
        /// Starts as held so a Confirm already down when the window opens is not taken as a press.
        /// </summary>
        private bool _confirmHeld = true;
        private float _lastVertical;
        private int _clicked = -1;

        private void Awake()
        {
            for (int i = 0; i < ResponseButtons.Count; i++)
            {
                // Copies the loop variable so each listener records its own button index rather
                // than the final value of i.
                int index = i;
                ResponseButtons[i].onClick.AddListener(() => _clicked = index);
            }
        }

        public void ResetEverything()
        {
            ResetWindows();
            SetPortrait(null);
            Input = null;
        }

        public void ResetWindows()
        {
            Text.text = "";
            TextWindow.SetActive(false);
            ResponseWindow.SetActive(false);
        }

        public void SetPortrait(Sprite sprite)
        {
            Portrait.sprite = sprite;
            // The sprite converts to false when null, so clearing the portrait also hides it.
            Portrait.gameObject.SetActive(sprite);
        }

        /// <summary>
        /// Confirm, seen on the frame it goes down.
        /// </summary>
        private bool ConfirmPressed()
        {
            // With no Input assigned this reads as released, so nothing is ever confirmed.
            bool down = Input && Input.ReadButton(Keybinds.Confirm.Bind);
            bool pressed = down && !_confirmHeld;
            _confirmHeld = down;
            return pressed;
        }

        /// <summary>
        /// -1 for a new press down, 1 for up, 0 otherwise.
        /// </summary>
        private int VerticalPressed()
        {
            float y = Input ? Input.ReadVector(Keybinds.Move.Bind).y : 0;
            // Counts only a crossing of the 0.5 threshold: 0.9 after 0.2 gives 1, but 0.9 after
            // 0.8 gives 0, so holding the stick moves the selection only once.
            int step = Mathf.Abs(y) > 0.5f && Mathf.Abs(_lastVertical) <= 0.5f ? (int)Mathf.Sign(y) : 0;
            _lastVertical = y;
            return step;
        }

        public IEnumerator DisplayText(string text)
        {
            ResponseWindow.SetActive(false);
            TextWindow.SetActive(true);
            Text.text = text;
            Debug.Log("[Dialogue] " + text);
            // Forces Confirm to be released and pressed again, so the press that closed the
            // previous line does not also skip this one.
            _confirmHeld = true;
            // do-while yields a frame before the first check, so the text is shown for at least
            // one frame.
            do
            {
                yield return null;
            } while (!ConfirmPressed());
        }

        public IEnumerator DisplayResponses(DialogueManager.DialogueResponse[] responses)
        {
            TextWindow.SetActive(false);
            ResponseWindow.SetActive(true);
            for (int i = 0; i < ResponseButtons.Count; i++)
            {
                bool used = i < responses.Length;
                ResponseButtons[i].gameObject.SetActive(used);
                if (used)
                {
                    ResponseButtons[i].GetComponentInChildren<TextMeshProUGUI>(true).text = responses[i].Text;
                    Debug.Log($"[Dialogue] {i + 1}) {responses[i].Text}");
                }
            }
            int selected = 0;
            ResponseButtons[0].Select();
            _confirmHeld = true;
            // Treats the stick as already pushed, so a stick held when the responses appear does
            // not move the selection until it returns to centre.
            _lastVertical = 1;
            _clicked = -1;
            while (_clicked < 0)
            {
                yield return null;
                int step = VerticalPressed();
                if (step != 0)
                {
                    // Up (1) moves to a lower index and wraps: with 3 responses, up from 0 gives
                    // (0-1+3)%3 = 2, and down from 2 gives (2+1+3)%3 = 0.
                    selected = (selected - step + responses.Length) % responses.Length;
                    ResponseButtons[selected].Select();
                    Debug.Log($"[Dialogue] > {responses[selected].Text}");
                }
                // A button clicked this frame (a pad's A through EnsureUIIsSelected) wins.
                if (ConfirmPressed() && _clicked < 0)
                    _clicked = selected;
            }
            // Copied before the window is hidden and the callback runs.
            int chosen = _clicked;
            ResponseWindow.SetActive(false);
            Debug.Log($"[Dialogue] chose: {responses[chosen].Text}");
            // The callback runs after the window is hidden.
            responses[chosen].Selected?.Invoke();
        }
    }
}
