// Stand-in for UnityEngine: Random (one seeded generator, Unity's range conventions).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // A fixed start seed keeps runs repeatable; InitState reseeds.
        private static System.Random s_Rng = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        // max is excluded; min == max gives min; the bounds are swapped when min > max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive)
            {
                int t = minInclusive;
                minInclusive = maxExclusive;
                maxExclusive = t;
            }
            return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = value * Math.PI * 2.0;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        private static uint NextUInt()
        {
            Span<byte> bytes = stackalloc byte[4];
            s_Rng.NextBytes(bytes);
            return BitConverter.ToUInt32(bytes);
        }
    }
}
