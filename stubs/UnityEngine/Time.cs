// Stand-in for Unity's Time: 60 frames per game second, fixed steps of 0.02 s.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;
        private static float _time, _fixedTime, _deltaTime;
        private static bool _inFixed;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }

        public static float time => _inFixed ? _fixedTime : _time;
        public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;

        /// <summary>
        /// Every frame adds exactly 1/60 s times timeScale, whatever real time passed; Unity
        /// measures the real length of each frame instead.
        /// </summary>
        internal static void BeginFrame()
        {
            frameCount++;
            unscaledTime += FrameLength;
            _deltaTime = FrameLength * timeScale;
            _time += _deltaTime;
            timeSinceLevelLoad += _deltaTime;
        }

        internal static void BeginFixed()
        {
            _fixedTime += fixedDeltaTime;
            _inFixed = true;
        }

        internal static void EndFixed() => _inFixed = false;

        internal static void LevelLoaded() => timeSinceLevelLoad = 0;

        internal static void Reset()
        {
            _time = _fixedTime = _deltaTime = 0;
            _inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            unscaledTime = 0;
            timeSinceLevelLoad = 0;
        }
    }
}
