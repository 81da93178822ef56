// Stand-in for UnityEngine's static Random (math only, backed by System.Random).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        /// <summary>
        /// Reseeds System.Random, so a given seed yields a different sequence here than in Unity,
        /// which uses its own generator.
        /// </summary>
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Inclusive min, exclusive max; returns min when min == max; if max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(s_Rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_Rng.NextDouble() * 2.0 - 1.0, angle = s_Rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(s_Rng.NextDouble(), 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * Math.PI * 2.0, u3 = s_Rng.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
