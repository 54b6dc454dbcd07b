// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: scalar math,
// 2D rotations and view frustums.
using System;

namespace RalviRel.Algae
{
    /// <summary>
    /// Scalar helpers.
    /// </summary>
    public static class MathHelper
    {
        public static float Lerp(float a, float b, float mu)
        {
            return a + (b - a) * mu;
        }

        /// <summary>
        /// Area of a triangle from its three side lengths (Heron's formula); a flat triangle gives
        /// 0, never NaN.
        /// </summary>
        public static float GetTriangleArea(float a, float b, float c)
        {
            float s = (a + b + c) * 0.5f;
            float squared = s * (s - a) * (s - b) * (s - c);
            return squared > 0.0f ? (float)Math.Sqrt(squared) : 0.0f;
        }
    }

    /// <summary>
    /// A 2D rotation held as the half angle's cosine and sine, so it can be interpolated.
    /// </summary>
    public struct Spinor
    {
        public float Real;
        public float Complex;

        public Spinor(float angle)
        {
            Real = (float)Math.Cos(angle * 0.5);
            Complex = (float)Math.Sin(angle * 0.5);
        }

        /// <summary>
        /// Gets the rotation angle in radians, from -pi to pi.
        /// </summary>
        public float Angle()
        {
            return (float)Math.Atan2(2.0 * Real * Complex, Real * Real - Complex * Complex);
        }

        /// <summary>
        /// Interpolates between two rotations along the shorter arc.
        /// </summary>
        public static Spinor Slerp(Spinor a, Spinor b, float mu)
        {
            float cos = a.Real * b.Real + a.Complex * b.Complex;
            if (cos < 0.0f)
            {
                cos = -cos;
                b.Real = -b.Real;
                b.Complex = -b.Complex;
            }

            float wa = 1.0f - mu, wb = mu;
            if (cos < 0.9999f)
            {
                double half = Math.Acos(cos);
                double sin = Math.Sin(half);
                wa = (float)(Math.Sin((1.0 - mu) * half) / sin);
                wb = (float)(Math.Sin(mu * half) / sin);
            }

            return new Spinor { Real = wa * a.Real + wb * b.Real, Complex = wa * a.Complex + wb * b.Complex };
        }
    }

    /// <summary>
    /// The view volume of a combined projection and view matrix.
    /// </summary>
    public class Frustum
    {
        public Matrix Matrix { get; private set; }

        public Frustum(Matrix matrix)
        {
            Matrix = matrix;
        }
    }
}
