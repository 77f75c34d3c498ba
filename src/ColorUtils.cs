/*
 * Extension that returns a copy of a colour with only its alpha replaced.
 */
using UnityEngine;

public static class ColorUtils
{
    public static Color WithAlpha(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
