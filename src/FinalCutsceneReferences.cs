using UnityEngine;

/// <summary>
/// References to some game elements, which CutsceneManager seems to need
/// while playing
/// </summary>
public class FinalCutsceneReferences : SingletonBehavior<FinalCutsceneReferences>
{
    /// <summary>
    /// Filled lazily by PortalAudio; read it through that property.
    /// </summary>
    private AudioSource _portalAudioSrc;

    /// <summary>
    /// Particle leading to final room which should grow and then explode for a nice transition
    /// </summary>
    [Tooltip("Particle leading to final room which should grow and then explode for a nice transition")]
    public ParticleSystem Portal;

    /// <summary>
    /// Boom effect attached to the final room
    /// </summary>
    [Tooltip("Boom effect attached to the final room")]
    public ParticleSystem PortalBoom;

    /// <summary>
    /// Player robot reference to make go to the final room
    /// </summary>
    [Tooltip("Player robot reference to make go into final room")]
    public PlayerController Floaty;

    /// <summary>
    /// AudioSource component attached to <see cref="Portal"/>
    /// </summary>
    public AudioSource PortalAudio
    {
        get
        {
            if (!_portalAudioSrc)
            {
                // Looked up on first use and again if destroyed. Portal must be assigned before
                // PortalAudio is read.
                _portalAudioSrc = Portal.GetComponent<AudioSource>();
            }
            return _portalAudioSrc;
        }
    }

    [Tooltip("AudioSource for hub BGMs")]
    public AudioSource HubMusic;

    [Tooltip("AudioSource for boss BGMs")]
    public AudioSource BossMusic;
}
