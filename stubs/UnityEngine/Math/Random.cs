// Stand-in for the Unity engine's Random, written from the game's calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Draws come from System.Random, not from Unity's own generator, so a sequence seen in
        /// Unity is not reproduced here.
        /// </summary>
        static readonly System.Random generator = new System.Random();

        static float NextInclusive()
        {
            return generator.Next(0, 16777217) / 16777216f;
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * NextInclusive();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + generator.NextInt64((long)maxExclusive - minInclusive));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = Math.Sqrt(generator.NextDouble());
                double angle = generator.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
