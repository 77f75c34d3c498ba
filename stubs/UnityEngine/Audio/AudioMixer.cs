// Stand-in for Unity's AudioMixer and AudioMixerGroup: a mixer asset is a JSON list of group paths.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal string path;
    }

    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

        /// <summary>{"groups": ["Master", "Master/Music", ...]}</summary>
        internal static AudioMixer FromJson(string json)
        {
            var mixer = new AudioMixer();
            using var doc = JsonDocument.Parse(json);
            foreach (var g in doc.RootElement.GetProperty("groups").EnumerateArray())
            {
                var path = g.GetString();
                mixer._groups.Add(new AudioMixerGroup { path = path, name = path.Split('/').Last() });
            }
            return mixer;
        }

        /// <summary>Groups whose path contains the given sub-path, as Unity matches them.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _groups.Where(g => g.path.Contains(subPath ?? "")).ToArray();
    }
}
