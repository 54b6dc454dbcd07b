// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: 4x4 matrices.
using System;
using System.Runtime.CompilerServices;

namespace RalviRel.Algae
{
    /// <summary>
    /// A 4x4 matrix acting on column vectors: A * B applies B first. Mrc is row r, column c.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static readonly Matrix Identity = new Matrix(
            1, 0, 0, 0,
            0, 1, 0, 0,
            0, 0, 1, 0,
            0, 0, 0, 1);

        /// <summary>
        /// Takes the sixteen values row by row.
        /// </summary>
        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        /// <summary>
        /// The fields in row order, so row r, column c is the (4r + c)th.
        /// </summary>
        float this[int row, int column]
        {
            get { return Unsafe.Add(ref M11, row * 4 + column); }
            set { Unsafe.Add(ref M11, row * 4 + column) = value; }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix result = new Matrix();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    result[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return result;
        }

        public static Matrix Translation(Vector3 offset)
        {
            Matrix result = Identity;
            result.M14 = offset.X;
            result.M24 = offset.Y;
            result.M34 = offset.Z;
            return result;
        }

        public static Matrix Scale(Vector3 scale)
        {
            Matrix result = Identity;
            result.M11 = scale.X;
            result.M22 = scale.Y;
            result.M33 = scale.Z;
            return result;
        }

        /// <summary>
        /// A right-handed rotation about an axis: about Z, X turns toward Y.
        /// </summary>
        public static Matrix Rotation(Vector3 axis, float radians)
        {
            Vector3 n = Vector3.Normalize(axis);
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians), t = 1.0f - c;
            return new Matrix(
                t * n.X * n.X + c, t * n.X * n.Y - s * n.Z, t * n.X * n.Z + s * n.Y, 0,
                t * n.X * n.Y + s * n.Z, t * n.Y * n.Y + c, t * n.Y * n.Z - s * n.X, 0,
                t * n.X * n.Z - s * n.Y, t * n.Y * n.Z + s * n.X, t * n.Z * n.Z + c, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// A right-handed view matrix looking from eye at target.
        /// </summary>
        public static Matrix LookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            Vector3 f = Vector3.Normalize(target - eye);
            Vector3 s = Vector3.Normalize(Vector3.Cross(f, up));
            Vector3 u = Vector3.Cross(s, f);
            return new Matrix(
                s.X, s.Y, s.Z, -Vector3.Dot(s, eye),
                u.X, u.Y, u.Z, -Vector3.Dot(u, eye),
                -f.X, -f.Y, -f.Z, Vector3.Dot(f, eye),
                0, 0, 0, 1);
        }

        /// <summary>
        /// A perspective projection with a vertical field of view in radians, depth mapped to -1..1.
        /// </summary>
        public static Matrix Perspective(float fieldOfView, float aspectRatio, float near, float far)
        {
            float f = 1.0f / (float)Math.Tan(fieldOfView * 0.5);
            return new Matrix(
                f / aspectRatio, 0, 0, 0,
                0, f, 0, 0,
                0, 0, (far + near) / (near - far), 2.0f * far * near / (near - far),
                0, 0, -1, 0);
        }

        /// <summary>
        /// An orthographic projection mapping the box to -1..1 on each axis.
        /// </summary>
        public static Matrix Orthographic(float left, float right, float bottom, float top, float near, float far)
        {
            return new Matrix(
                2.0f / (right - left), 0, 0, -(right + left) / (right - left),
                0, 2.0f / (top - bottom), 0, -(top + bottom) / (top - bottom),
                0, 0, -2.0f / (far - near), -(far + near) / (far - near),
                0, 0, 0, 1);
        }

        /// <summary>
        /// Inverts a matrix by Gauss-Jordan elimination.
        /// </summary>
        public static Matrix Invert(Matrix matrix)
        {
            Matrix result = Identity;
            for (int c = 0; c < 4; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < 4; r++)
                {
                    if (Math.Abs(matrix[r, c]) > Math.Abs(matrix[pivot, c]))
                    {
                        pivot = r;
                    }
                }
                for (int k = 0; k < 4; k++)
                {
                    float swap = matrix[c, k]; matrix[c, k] = matrix[pivot, k]; matrix[pivot, k] = swap;
                    swap = result[c, k]; result[c, k] = result[pivot, k]; result[pivot, k] = swap;
                }
                float scale = 1.0f / matrix[c, c];
                for (int k = 0; k < 4; k++)
                {
                    matrix[c, k] *= scale;
                    result[c, k] *= scale;
                }
                for (int r = 0; r < 4; r++)
                {
                    float factor = matrix[r, c];
                    if (r == c || factor == 0.0f)
                    {
                        continue;
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        matrix[r, k] -= factor * matrix[c, k];
                        result[r, k] -= factor * result[c, k];
                    }
                }
            }
            return result;
        }
    }
}
