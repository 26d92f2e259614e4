// Stand-in for UnityEngine.Random: one seeded source (the player's --seed sets it through InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();
        private static int _seed;

        public static int seed { get { return _seed; } set { InitState(value); } }
        public static void InitState(int s) { _seed = s; _random = new System.Random(s); }
        public static float value { get { return (float)_random.NextDouble(); } }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 insideUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized * value; } }
        public static Vector3 onUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Color ColorHSV() { return new Color(value, value, value, 1f); }
    }
}
