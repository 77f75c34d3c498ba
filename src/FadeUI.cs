using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script for Unity's built-in Image to decide alpha value
/// </summary>
public class FadeUI : SingletonBehavior<FadeUI>
{
    private Image _img;

    /// <summary>
    /// Returns the Image component attached to this FadeUI
    /// </summary>
    public Image Image
    {
        get
        {
            // Cache Image if Image is unassigned(not obtained yet)
            if (!_img)
            {
                // Unity's bool check treats a destroyed Image as missing, so the lookup runs
                // again.
                _img = GetComponent<Image>();
            }

            return _img;
        }
    }
}
