// Stand-in for UnityEngine.Random: one seeded source (the player's --seed sets it through InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();
        private static int _seed;
        public static void InitState(int s) { _seed = s; _random = new System.Random(s); }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
    }
}
