using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera shake added up from impulses and applied through AutoCamera.CalcView. Each impulse
/// starts at its strength, loses decay per second, and shakes at speed per second.
/// </summary>
public static class ScreenShake
{
    private struct Impulse
    {
        public float Strength;
        public float Decay;
        public float Speed;
        public float Start;
    }

    private static readonly List<Impulse> Impulses = new List<Impulse>();
    private static AutoCamera _hooked;

    /// <summary>
    /// With a config key, "{key}.Decay", "{key}.Strength" and "{key}.Speed" in the settings file
    /// replace the three values.
    /// </summary>
    public static void AddScreenShake(float decay, float strength, float speed, string configKey = null)
    {
        if (configKey != null)
        {
            decay = Configuration.GlobalConfig.GetConfiguredOverride(decay, configKey + ".Decay");
            strength = Configuration.GlobalConfig.GetConfiguredOverride(strength, configKey + ".Strength");
            speed = Configuration.GlobalConfig.GetConfiguredOverride(speed, configKey + ".Speed");
        }
        Impulses.Add(new Impulse { Decay = decay, Strength = strength, Speed = speed, Start = Time.time });
        var cam = AutoCamera.Instance;
        if (cam && cam != _hooked)
        {
            cam.CalcView += Apply;
            _hooked = cam;
        }
    }

    /// <summary>
    /// The shake's current displacement of the camera.
    /// </summary>
    public static Vector3 Offset
    {
        get
        {
            Vector3 offset = Vector3.zero;
            Impulses.RemoveAll(i => i.Start > Time.time || i.Strength * Mathf.Exp(-i.Decay * (Time.time - i.Start)) < 0.001f);
            foreach (var i in Impulses)
            {
                float age = Time.time - i.Start;
                float amp = i.Strength * Mathf.Exp(-i.Decay * age);
                float phase = age * i.Speed * 2 * Mathf.PI;
                offset += new Vector3(Mathf.Sin(phase + i.Start), Mathf.Cos(phase * 1.3f + i.Start), 0) * amp;
            }
            return offset;
        }
    }

    private static void Apply(RefWrap<Vector3> view)
    {
        view.Value += Offset;
    }
}
