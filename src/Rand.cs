/*
 * Shares one System.Random, created in the static constructor, and scales its output to requested
 * ranges for floats, doubles, vectors and ints.
 */
using Microsoft.Xna.Framework;
using System;

namespace SOLVEBEX
{
    public static class Rand
    {
        private static System.Random m_random;

        public static System.Random Random
        {
            get { return Rand.m_random; }
            private set { Rand.m_random = value; }
        }

        static Rand()
        {
            Rand.Random = new System.Random();
        }

        public static float GetRandomFloat()
        {
            return GetRandomFloat(float.MinValue, float.MaxValue);
        }

        public static float GetRandomFloat(float fmin, float fmax)
        {
            // The difference is taken in double so float.MaxValue minus float.MinValue stays
            // finite; for (-2.5, 2.5), a draw of 0.2 gives -1.5.
            return (float)(Rand.m_random.NextDouble() * ((double)fmax - fmin) + fmin);
        }

        public static double GetRandomDouble()
        {
            return GetRandomDouble(double.MinValue, double.MaxValue);
        }

        public static double GetRandomDouble(double dmin, double dmax)
        {
            double r = Rand.m_random.NextDouble();
            // Blending the ends avoids dmax minus dmin, which is infinite for the full double
            // range.
            return dmin * (1 - r) + dmax * r;
        }

        public static Vector2 GetRandomVector2()
        {
            return GetRandomVector2(float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
        }

        public static Vector2 GetRandomVector2(float xmin, float xmax, float ymin, float ymax)
        {
            return new Vector2(Rand.GetRandomFloat(xmin, xmax), Rand.GetRandomFloat(ymin, ymax));
        }

        public static int GetRandomInt()
        {
            return GetRandomInt(int.MinValue, int.MaxValue);
        }

        public static int GetRandomInt(int imin, int imax)
        {
            // imax is exclusive, so the no-argument overload never returns int.MaxValue.
            return Rand.m_random.Next(imin, imax);
        }
    }
}
