/*
 * Loads audio clips from Resources by path and caches them, resolves mixer groups by path on a
 * mixer loaded from Resources, and plays sounds. Sounds play either as one-shots on the manager's
 * own AudioSource or on pooled objects placed in the world. A lazily found or created singleton
 * owns the clip caches and the pool. Pooled sources come from LeaseAudioSource, start playing in
 * SoundManagerSpawnedAudioSource.Setup and go back through RecycleAudioSource. Clips listed in the
 * inspector join the same clip dictionary at Start under their given names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    [System.Serializable]
    public struct Sound
    {
        public string name;
        public AudioClip clip;
    }

    private static AudioMixer _gameplayMixer;
    public static AudioMixer GameplayMixer
    {
        get
        {
            if (!_gameplayMixer)
            {
                _gameplayMixer = Resources.Load<AudioMixer>("Mixers/Master");
            }

            return _gameplayMixer;
        }
    }

    /// <summary>
    /// Path-to-group cache and its inverse. Failed lookups are not stored, so an unknown path is
    /// searched and logged again on every call.
    /// </summary>
    private static Dictionary<string, AudioMixerGroup> _mixerCache = new Dictionary<string, AudioMixerGroup>();
    private static Dictionary<AudioMixerGroup, string> _invMixerCache = new Dictionary<AudioMixerGroup, string>();

    /// <summary>
    /// Resolves a group with FindMatchingGroups. When several match, the first whose name ends the
    /// requested path wins; for "Master/SFX", a match named "SFX" is taken over one named
    /// "Footsteps". If none ends the path, an error is logged and the first match is used anyway.
    /// </summary>
    public static AudioMixerGroup GetMixerGroup(string path)
    {
        if (_mixerCache.ContainsKey(path))
        {
            return _mixerCache[path];
        }

        var groups = GameplayMixer.FindMatchingGroups(path);

        if (groups.Length == 0)
        {
            Debug.LogError("[GetMixerGroup] Attempted to use unknown mixer group \"" + path + "\"");
            return null;
        }

        if (groups.Length > 1)
        {
            // Try to match from the end
            for (int mi = 0; mi < groups.Length; mi++)
            {
                if (path.EndsWith(groups[mi].name))
                {
                    _invMixerCache[groups[mi]] = path;
                    var tmp = groups[mi];
                    _mixerCache[path] = tmp;
                    return tmp;
                }
            }

            Debug.LogError(
                "[GetMixerGroup] Found multiple paths for mixer at \"" + path + "\", could not resolve correctly...");
        }

        _invMixerCache[groups[0]] = path;
        {
            var tmp = groups[0];
            _mixerCache[path] = tmp;
            return tmp;
        }
    }


    #region Singleton Instancing

    private static SoundManager _inst;

    /// <summary>
    /// A destroyed instance reads as null here. After it is gone, the next access finds or creates
    /// a replacement, which starts with empty clip caches and an empty pool.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (!_inst)
            {
                // Instance is no longer cached, search for it
                _inst = FindObjectOfType<SoundManager>();
                // Still couldn't find it, so create it
                if (!_inst)
                {
                    _inst = new GameObject("(Singleton) SoundManager").AddComponent<SoundManager>();
                }
            }

            return _inst;
        }
    }

    #endregion

    private AudioSource _source;

    /// <summary>
    /// Reuses an AudioSource on the manager's object, or adds one, for the non-positional one-shots
    /// of PlayOnce.
    /// </summary>
    public AudioSource Source
    {
        get
        {
            if (!_source)
            {
                _source = this.GetComponentNoAlloc<AudioSource>();
                if (!_source)
                {
                    _source = gameObject.AddComponent<AudioSource>();
                }
            }

            return _source;
        }
    }

    private GameObject SoundPoolRoot;

    private Dictionary<string, AudioClip> soundDict = new Dictionary<string, AudioClip>();
    private Dictionary<AudioClip, string> invSoundDict = new Dictionary<AudioClip, string>();

    private Queue<SoundManagerSpawnedAudioSource> _objectPool = new Queue<SoundManagerSpawnedAudioSource>();

    /// <summary>
    /// Every lookup is cached, including a missing clip as null, so Resources.Load runs at most
    /// once per path. Names from the sounds list share this dictionary, so a listed name hides a
    /// Resources path with the same text unless that path was loaded before Start.
    /// </summary>
    public static AudioClip LoadSound(string path)
    {
        if (!Instance.soundDict.ContainsKey(path))
        {
            var clip = Resources.Load<AudioClip>(path);
            Instance.soundDict[path] = clip;

            if (clip != null)
            {
                Instance.invSoundDict[clip] = path;    
            }
        }

        return Instance.soundDict[path];
    }


    public List<Sound> sounds;

    void Start()
    {
        if (sounds != null)
        {
            foreach (var sound in sounds)
            {
                // Existing keys win, so duplicate names keep their first clip.
                if (!soundDict.ContainsKey(sound.name))
                    soundDict.Add(sound.name, sound.clip);
            }
        }
    }

    public static void PlayOnce(string name)
    {
        Instance.Source.PlayOneShot(LoadSound(name));
    }

    public static AudioSource PlayNonSpatialSound(AudioClip clip, float volume = 1.0f, float pitch = 1.0f,
        AudioMixerGroup group = null)
    {
        // Uses the pooled path with spatial blend 0, which plays fully 2D, so the zero position
        // has no audible effect.
        return PlaySpatialSound(Vector3.zero, clip, null, group, 0, volume, pitch);
    }

    #region Networked

    /// <summary>
    /// Dequeues until a live source turns up and skips any that were destroyed while pooled. With
    /// an empty pool it builds a new object with an AudioSource and the pool component under a
    /// shared root, which is created on first need.
    /// </summary>
    private static SoundManagerSpawnedAudioSource LeaseAudioSource()
    {
        while (Instance._objectPool.Count > 0)
        {
            var src = Instance._objectPool.Dequeue();
            if (!src)
                continue;

            src.gameObject.SetActive(true);

            return src;
        }

        if (!Instance.SoundPoolRoot)
        {
            Instance.SoundPoolRoot = new GameObject("[SoundPool] Root");
        }

        var go = new GameObject("[SoundPool] Audio Source");
        go.transform.parent = Instance.SoundPoolRoot.transform;
        go.AddComponent<AudioSource>();
        return go.AddComponent<SoundManagerSpawnedAudioSource>();
    }

    public static void RecycleAudioSource(SoundManagerSpawnedAudioSource src)
    {
        if (!src)
            return;

        // Caps idle sources at 64. Beyond that the returned object is destroyed instead of kept.
        if (Instance._objectPool.Count >= 64)
        {
            Destroy(src.gameObject);
            return;
        }

        // Stop any loaded audio
        src.Source.clip = null;
        // Deactivating triggers the component's OnDisable, which resets its recycle time to
        // infinity while it waits in the pool.
        src.gameObject.SetActive(false);
        Instance._objectPool.Enqueue(src);
    }

    public static AudioSource PlayRandomSpatialSoundFromList(Vector3 worldspaceOrigin, List<AudioClip> sounds,
        Transform toTrack = null, AudioMixerGroup group = null, float spatialBlend = 0.8f, float volume = 1,
        float pitch = 1, bool networked = false, string networkedMixerOverride = null)
    {
        // An empty list returns null without leasing a source. Random.Range with integers excludes
        // the upper bound, so each index from 0 to Count - 1 can be picked.
        if (sounds.Count == 0)
            return null;
        return PlaySpatialSound(worldspaceOrigin, sounds[Random.Range(0, sounds.Count)],
            toTrack, group, spatialBlend, volume, pitch, networked, networkedMixerOverride);
    }

    public static AudioSource PlaySpatialSound(Vector3 worldspaceOrigin, AudioClip sound,
        Transform toTrack = null, AudioMixerGroup group = null, float spatialBlend = 0.8f, float volume = 1f,
        float pitch = 1f, bool networked = false, string networkedMixerOverride = null)
    {
        // Position is set before Setup starts playback, and the mixer group is set right after in
        // the same call. The returned AudioSource goes back to the pool once the clip ends and is
        // then reused for other sounds.
        var src = LeaseAudioSource();
        src.trans.position = worldspaceOrigin;
        src.Setup(sound, spatialBlend, toTrack, volume, pitch);
        src.Source.outputAudioMixerGroup = group;
        return src.Source;
    }

    /// <summary>
    /// The default spatial blend here is 0.6, against 0.8 on the clip overload. An unknown name
    /// logs an error and returns null.
    /// </summary>
    public static AudioSource PlaySpatialSound(Vector3 worldspaceOrigin, string name,
        Transform toTrack = null, AudioMixerGroup group = null, float spatialBlend = 0.6f, float volume = 1f,
        float pitch = 1f, bool networked = false, string networkedMixerOverride = null)
    {
        AudioClip sound;
        if ((sound = LoadSound(name)))
            return PlaySpatialSound(worldspaceOrigin, sound, toTrack, group, spatialBlend, volume, pitch, networked,
                networkedMixerOverride);

        Debug.LogError("Attempted to play invalid sound " + name);
        return null;
    }

    private static void PlaySoundFromCommand(SoundCommand cmd)
    {
        // A null mixerName plays with no group. No Transform is passed, so the sound stays at the
        // command's origin.
        PlaySpatialSound(cmd.worldspaceOrigin,
            cmd.path,
            null,
            cmd.mixerName == null ? null : SoundManager.GetMixerGroup(cmd.mixerName),
            cmd.spatialBlend,
            cmd.volume,
            cmd.pitch);
    }

    public struct SoundCommand
    {
        public Vector3 worldspaceOrigin;
        public string path;
        public string mixerName;
        public float spatialBlend;
        public float volume;
        public float pitch;

        public int tick;
    }

    #endregion
}
