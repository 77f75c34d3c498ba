using UnityEngine;

/// <summary>
/// Pooled one-shot audio source; it returns itself to the SoundManager pool once its clip has had
/// time to finish.
/// </summary>
public class SoundManagerSpawnedAudioSource : MonoBehaviour
{
    private Transform _trans;

    #region Cached Fields

    public Transform Track;

    public Transform trans
    {
        get
        {
            if (!_trans)
            {
                _trans = transform;
            }

            return _trans;
        }
    }

    private AudioSource _source;

    public AudioSource Source
    {
        get
        {
            if (!_source)
            {
                _source = GetComponent<AudioSource>();
            }

            return _source;
        }
    }

    #endregion

    public void Setup(AudioClip clip, float spatialBlend, Transform follow, float volume, float pitch)
    {
        if (clip)
        {
            Source.spatialize = true;
            Source.playOnAwake = false;
            Source.clip = clip;
            Source.Play();
            // Blend, volume and pitch are set just after Play within the same frame.
            Source.spatialBlend = spatialBlend;
            Source.volume = volume;
            Source.pitch = pitch;
            Track = follow;
            // Recycling is driven by game time plus the clip length scaled by pitch; at pitch 0.5 a
            // 4 s clip plays for 8 s and is held until then.
            RecycleTime = Time.time + clip.length / Mathf.Abs(pitch);
        }
        else
        {
            Debug.LogError("SoundManager.Setup called with null sound", this);
            // Nothing plays, so the leased source goes back to the pool on its next Update.
            RecycleTime = Time.time;
        }
    }

    public float RecycleTime = float.PositiveInfinity;

    void Update()
    {
        if (Time.time > RecycleTime)
        {
            SoundManager.RecycleAudioSource(this);
        }
    }

    /// <summary>
    /// Infinity means "never recycle" until the next Setup call sets a real time.
    /// </summary>
    void OnDisable()
    {
        RecycleTime = float.PositiveInfinity;
    }

    /// <summary>
    /// Following happens in LateUpdate so the sound moves to where the tracked object ended up this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if (Track)
        {
            trans.position = Track.position;
        }
    }
}
