using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton class that controls the FadeUI
/// </summary>
public static class OverlayController
{
    /// <summary>
    /// Checks if <see cref="SingletonBehavior{T}.Instance"/> is null or not, if null, instantiates new one
    /// </summary>
    private static void CheckInstance()
    {
        // Unity's bool check counts a destroyed overlay as missing, so a fresh one is loaded from
        // Resources.
        if (!FadeUI.Instance)
        {
            GameObject obj = Object.Instantiate(Resources.Load<GameObject>("Prefabs/IngameUI/FadeUI"));
            obj.name = "_FadeUI";
            // Kept across scene loads, so the overlay and coroutines running on it survive them.
            Object.DontDestroyOnLoad(obj);
        }
    }

    /// <summary>
    /// Returns the current color of the overlay
    /// </summary>
    /// <returns>Color overlay's color</returns>
    public static Color GetCurrentOverlayColor()
    {
        CheckInstance();
        return FadeUI.Instance.Image.color;
    }

    /// <summary>
    /// Sets the overlay's color but keeps its alpha value intact
    /// </summary>
    /// <param name="col">Color with alpha to ignore</param>
    public static void SetOverlayColorRGB(Color col)
    {
        CheckInstance();
        var img = FadeUI.Instance.Image;
        // Only RGB changes. For example, red (1,0,0,1) over alpha 0.4 gives (1,0,0,0.4).
        col.a = img.color.a;
        img.color = col;
    }

    /// <summary>
    /// Sets the overlay's alpha value, used mostly with fading in/out
    /// </summary>
    /// <param name="alpha">Alpha value of the overlay [0:1]</param>
    public static void SetOverlayAlpha(float alpha)
    {
        CheckInstance();
        var img = FadeUI.Instance.Image;
        var col = img.color;
        col.a = alpha;
        img.color = col;
    }

    /// <summary>
    /// Sets the overlay's color and alpha
    /// </summary>
    /// <param name="col">Color with alpha to set for</param>
    public static void SetOverlayColor(Color col)
    {
        CheckInstance();
        FadeUI.Instance.Image.color = col;
    }

    // Get either real time or time since level load
    private static float getTime(bool realTime)
    {
        // timeSinceLevelLoad follows timeScale and restarts on each scene load; unscaledTime does
        // neither.
        return realTime ? Time.unscaledTime : Time.timeSinceLevelLoad;
    }

    // Internal coroutine for the fading 
    private static IEnumerator _Fade(float outTime, Color color, System.Action onHitTarget, bool useRealTime)
    {
        var startCol = GetCurrentOverlayColor();
        var startT = getTime(useRealTime);
        var endT = getTime(useRealTime) + outTime;

        while (getTime(useRealTime) < endT)
        {
            // Progress follows the clock, not frames. With startT 2 and endT 4, time 3 gives t
            // 0.5, halfway to the target.
            SetOverlayColor(Color.Lerp(startCol, color, Mathf.InverseLerp(startT, endT, getTime(useRealTime))));
            yield return null;
        }

        // The last loop frame stops short of t 1, and an outTime of zero or less skips the loop,
        // so snap to the target here.
        SetOverlayColor(color);
        onHitTarget?.Invoke();
    }

    /// <summary>
    /// Fades the black overlay to an alpha value, light to dark and vice veras
    /// </summary>
    /// <param name="outTime">Duration of fade effect</param>
    /// <param name="col">Target color value</param>
    /// <param name="useRealTime">Should fade use <see cref="Time.unscaledTime"/> or <see cref="Time.timeSinceLevelLoad"/></param>
    /// <param name="onHitTarget">Event called after fade completes</param>
    /// <returns>Coroutine object of the fade</returns>
    public static Coroutine Fade(float outTime, Color col, bool useRealTime = false, System.Action onHitTarget = null)
    {
        CheckInstance();
        // Runs on the overlay object, so the fade stops if that object is deactivated or
        // destroyed.
        return FadeUI.Instance.StartCoroutine(_Fade(outTime, col, onHitTarget, useRealTime));
    }

    /// <summary>
    /// Fades the black (or whatever color set) overlay's alpha value
    /// </summary>
    /// <param name="outTime">Duration of fade effect</param>
    /// <param name="alpha">Target alpha value</param>
    /// <param name="useRealTime">Should fade use <see cref="Time.unscaledTime"/> or <see cref="Time.timeSinceLevelLoad"/></param>
    /// <param name="onHitTarget">Event called after fade completes</param>
    /// <returns>Coroutine object of the fade</returns>
    public static Coroutine Fade(float outTime, float alpha, bool useRealTime = false, System.Action onHitTarget = null)
    {
        // The target keeps the current RGB, so only alpha moves.
        var col = GetCurrentOverlayColor();
        col.a = alpha;
        return Fade(outTime, col, useRealTime, onHitTarget);
    }
}
