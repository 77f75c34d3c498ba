/*
 * Reads tuning overrides from a key-value text file and returns typed values, falling back to the
 * caller's default. Each lookup first calls Refresh, which checks the file's write time at most
 * once per frame. It rebuilds the whole table only when that time changes, and a missing file
 * gives an empty table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Configuration
{
    /// <summary>
    /// Tuning overrides from the settings file StreamingAssets/GlobalConfig.txt: one "Key = value"
    /// a line, '#' starts a comment. A key that is not in the file, or no file, gives the default.
    /// The file is read again when it changes, so an edit takes effect at once.
    /// </summary>
    public static class GlobalConfig
    {
        public static string FilePath => Path.Combine(Application.streamingAssetsPath, "GlobalConfig.txt");

        private static Dictionary<string, string> _values = new Dictionary<string, string>();
        private static DateTime _loadedStamp = DateTime.MinValue;
        private static int _checkedFrame = -1;

        public static T GetConfiguredOverride<T>(T defaultValue, string key)
        {
            Refresh();
            if (key == null || !_values.TryGetValue(key, out var text))
            {
                return defaultValue;
            }
            try
            {
                // A bool goes through bool.Parse; any other type is parsed as an invariant-culture
                // double and then converted, so "2.5" read as an int rounds to 2.
                object value = typeof(T) == typeof(bool)
                    ? bool.Parse(text)
                    : Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), typeof(T), CultureInfo.InvariantCulture);
                return (T)value;
            }
            catch (FormatException)
            {
                Debug.LogError($"[GlobalConfig] {key} = {text} is not a {typeof(T).Name}; using {defaultValue}");
                return defaultValue;
            }
        }

        private static void Refresh()
        {
            // At frame 0 this never returns early, so every call in that frame checks the file
            // again.
            if (_checkedFrame == Time.frameCount && Time.frameCount > 0)
            {
                return;
            }
            _checkedFrame = Time.frameCount;
            var stamp = File.Exists(FilePath) ? File.GetLastWriteTimeUtc(FilePath) : DateTime.MinValue;
            if (stamp == _loadedStamp)
            {
                return;
            }
            _loadedStamp = stamp;
            var values = new Dictionary<string, string>();
            if (stamp != DateTime.MinValue)
            {
                foreach (var raw in File.ReadAllLines(FilePath))
                {
                    // Text after the first '#' is dropped, and a line with no '=' or starting with
                    // '=' is skipped. A repeated key keeps its last value, so "Speed = 4 # fast"
                    // gives Speed → "4".
                    var line = raw.Split('#')[0];
                    var eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            _values = values;
        }
    }
}
