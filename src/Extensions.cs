using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static T GetComponentNoAlloc<T>(this Component c) where T : Component
    {
        return c.GetComponent<T>();
    }

    /// <summary>
    /// The health that owns a collider: a HealthReference on it, its own object, its body, or a
    /// parent.
    /// </summary>
    public static HealthComponent GetHealthComponent(this Collider2D c)
    {
        var reference = c.GetComponent<HealthReference>();
        if (reference && reference.Health)
            return reference.Health;
        var health = c.GetComponent<HealthComponent>();
        if (!health && c.attachedRigidbody)
            health = c.attachedRigidbody.GetComponent<HealthComponent>();
        if (!health)
            health = c.GetComponentInParent<HealthComponent>();
        return health;
    }

    public static void AddAllFromEnumerable<T>(this List<T> list, IEnumerable<T> items)
    {
        list.AddRange(items);
    }

    public static T Random<T>(this IList<T> list)
    {
        return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T GetIfInRange<T>(this List<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count ? list[index] : default;
    }

    /// <summary>
    /// Ramps the volume to 0, stops, and puts the volume back for the next Play.
    /// </summary>
    public static void FadeOut(this AudioSource src, float seconds = 1f)
    {
        if (!src)
            return;
        CoroutineManager.Run(Fade(src, src.volume, 0, seconds, true));
    }

    /// <summary>
    /// Starts playback from silence and ramps up to the source's volume.
    /// </summary>
    public static void FadeIn(this AudioSource src, float seconds)
    {
        if (!src)
            return;
        var target = src.volume;
        src.volume = 0;
        src.Play();
        CoroutineManager.Run(Fade(src, 0, target, seconds, false));
    }

    private static IEnumerator Fade(AudioSource src, float from, float to, float seconds, bool stop)
    {
        var restore = stop ? from : to;
        for (float t = 0; t < seconds && src; t += Time.deltaTime)
        {
            src.volume = Mathf.Lerp(from, to, t / seconds);
            yield return null;
        }
        if (!src)
            yield break;
        if (stop)
            src.Stop();
        src.volume = restore;
    }
}
