// Stand-in for Unity's ParticleSystem: nothing is simulated or emitted; it keeps its state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>Off by default here, unlike Unity, so that a system plays only when asked.</summary>
        public bool playOnAwake;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        private bool _playing;

        public bool isPlaying => _playing;

        public MainModule main => new MainModule(this);

        public void Play() => _playing = true;

        public void Stop() => _playing = false;

        public void Clear() { }

        public void Emit(int count) { }

        public void Emit(EmitParams emitParams, int count) { }

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        /// <summary>A view onto its system's settings: setting a member changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxCurve startSpeed
            {
                get => _system.m_StartSpeed;
                set => _system.m_StartSpeed = value;
            }

            public MinMaxCurve startLifetime
            {
                get => _system.m_StartLifetime;
                set => _system.m_StartLifetime = value;
            }
        }

        /// <summary>Only the constant mode.</summary>
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 rotation3D { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
        }
    }
}
