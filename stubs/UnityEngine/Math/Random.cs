// Engine stand-in (UnityEngine): Random, Unity's static random number generator (seedable).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        /// <summary>Setting the seed restarts the sequence deterministically.</summary>
        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Rng = new System.Random(value); }
        }

        /// <summary>A float in [0, 1] (both ends inclusive).</summary>
        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        /// <summary>A float in [min, max] (both ends inclusive).</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max) ; min when both are equal; in (max, min] when max &lt; min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do { v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do { v = insideUnitSphere; } while (v.sqrMagnitude < 1e-6f);
                return v.normalized;
            }
        }

        public static Quaternion rotation
        {
            get
            {
                // Uniform over rotations: a random point of the 4D unit ball, normalised.
                double x, y, z, w, n;
                do
                {
                    x = s_Rng.NextDouble() * 2 - 1; y = s_Rng.NextDouble() * 2 - 1;
                    z = s_Rng.NextDouble() * 2 - 1; w = s_Rng.NextDouble() * 2 - 1;
                    n = x * x + y * y + z * z + w * w;
                } while (n > 1.0 || n < 1e-6);
                n = Math.Sqrt(n);
                return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
            }
        }
    }
}
