// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: vector math.
using System;

namespace RalviRel.Algae
{
    /// <summary>
    /// A two component vector.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public static readonly Vector2 Zero = new Vector2(0.0f);
        public static readonly Vector2 One = new Vector2(1.0f);

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Fills both components with the same value.
        /// </summary>
        public Vector2(float value)
            : this(value, value)
        {
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Transforms a point (Z 0, W 1) by a matrix.
        /// </summary>
        public static Vector2 Transform(Vector2 point, Matrix matrix)
        {
            Vector3 result = Vector3.Transform(new Vector3(point), matrix);
            return new Vector2(result.X, result.Y);
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float mu)
        {
            return a + (b - a) * mu;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator -(Vector2 a)
        {
            return new Vector2(-a.X, -a.Y);
        }

        public static Vector2 operator *(Vector2 a, float scale)
        {
            return new Vector2(a.X * scale, a.Y * scale);
        }
    }

    /// <summary>
    /// A three component vector.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public static readonly Vector3 Zero = new Vector3(0.0f, 0.0f, 0.0f);
        public static readonly Vector3 UnitX = new Vector3(1.0f, 0.0f, 0.0f);
        public static readonly Vector3 UnitY = new Vector3(0.0f, 1.0f, 0.0f);
        public static readonly Vector3 UnitZ = new Vector3(0.0f, 0.0f, 1.0f);

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Takes X and Y from the vector, with Z 0.
        /// </summary>
        public Vector3(Vector2 value)
            : this(value.X, value.Y, 0.0f)
        {
        }

        public float Length()
        {
            return (float)Math.Sqrt(Dot(this, this));
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3 Normalize(Vector3 value)
        {
            return value * (1.0f / value.Length());
        }

        /// <summary>
        /// Transforms a point (W 1) by a matrix acting on column vectors.
        /// </summary>
        public static Vector3 Transform(Vector3 point, Matrix m)
        {
            float w = m.M41 * point.X + m.M42 * point.Y + m.M43 * point.Z + m.M44;
            return new Vector3(
                m.M11 * point.X + m.M12 * point.Y + m.M13 * point.Z + m.M14,
                m.M21 * point.X + m.M22 * point.Y + m.M23 * point.Z + m.M24,
                m.M31 * point.X + m.M32 * point.Y + m.M33 * point.Z + m.M34) * (1.0f / w);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float mu)
        {
            return a + (b - a) * mu;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 a, float scale)
        {
            return new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
        }
    }

    /// <summary>
    /// A four component vector.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }
}
