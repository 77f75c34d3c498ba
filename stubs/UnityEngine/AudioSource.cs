// Stand-in for Unity's AudioSource and AudioClip: no sound; a source plays for its clip's length of game time.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; 0, as every clip here is blank.</summary>
        public float length => 0;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Slack for the float clock, so a 1 s clip has stopped after 60 frames.</summary>
        private const float Epsilon = 1e-4f;

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool spatialize;
        public float spatialBlend;
        public float volume = 1f;
        public float pitch = 1f;
        public AudioMixerGroup outputAudioMixerGroup;

        private bool _playing;
        private float _playStart;
        private float _oneShotEnd = float.NegativeInfinity;

        /// <summary>From Play until the clip's length has passed (forever while looping a clip), or during a one-shot.</summary>
        public bool isPlaying
        {
            get
            {
                float now = Time.time + Epsilon;
                if (now < _oneShotEnd) return true;
                if (!_playing || !clip) return false;
                return loop || now < _playStart + clip.length;
            }
        }

        public void Play()
        {
            _playing = clip;
            _playStart = Time.time;
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = float.NegativeInfinity;
        }

        /// <summary>A null clip is ignored, as a missing sound.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (!clip) return;
            float end = Time.time + clip.length;
            if (end > _oneShotEnd) _oneShotEnd = end;
        }

        private void OnEnable()
        {
            if (playOnAwake && clip) Play();
        }

        private void OnDisable() => Stop();
    }
}
