using TMPro;
using UnityEngine;

namespace Dialogue
{
    /// <summary>
    /// The on-screen instruction shown during the tutorial's exercises.
    /// </summary>
    public class OverlayTextManager : SingletonBehavior<OverlayTextManager>
    {
        public TextMeshProUGUI Text;

        /// <summary>
        /// Replaces the instruction, creating the overlay if there is none.
        /// </summary>
        public static void Show(string text)
        {
            if (!Instance)
            {
                var go = new GameObject("_OverlayText");
                go.AddComponent<OverlayTextManager>().Text = go.AddComponent<TextMeshProUGUI>();
            }
            Instance.Text.text = text;
            Debug.Log("[Overlay] " + text);
        }
    }
}
