// Stand-in of the Unity engine: the Random number helpers, backed by a seedable System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();


        // A float in [0, 1], both ends included.
        public static float value => s_Random.Next(0x1000001) / (float)0x1000000;

        // min inclusive, max exclusive; returns min when they are equal. With min > max the range is (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
            return (int)((long)maxExclusive + 1 + (long)(s_Random.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_Random.NextDouble() * 2.0 - 1.0, phi = s_Random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(s_Random.NextDouble(), 1.0 / 3.0);
    }
}
