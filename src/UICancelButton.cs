using UnityEngine;

/// <summary>
/// Marks the button that the gamepad's B presses.
/// </summary>
public class UICancelButton : MonoBehaviour
{
    public bool NoAutoHighlight;
}
