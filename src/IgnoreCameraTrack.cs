using UnityEngine;

/// <summary>
/// Script for ignore cameratrack for player elements children
/// </summary>
public class IgnoreCameraTrack : MonoBehaviour
{

}
