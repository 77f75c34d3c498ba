// Stand-in for Unity's Random: seedable; Range(int, int) excludes its maximum.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random(0);

        public static void InitState(int seed) => _rng = new System.Random(seed);

        public static float Range(float min, float max) => min + (float)_rng.NextDouble() * (max - min);

        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * System.Math.PI * 2;
                double r = System.Math.Sqrt(_rng.NextDouble());
                return new Vector2((float)(System.Math.Cos(angle) * r), (float)(System.Math.Sin(angle) * r));
            }
        }
    }
}
