// Stand-in for the osu! framework (osuTK): a 3x3 matrix for 2D affine transforms (row vectors: v' = v * M).
using System;

namespace osuTK
{
    public struct Matrix3
    {
        public float M11, M12, M13;
        public float M21, M22, M23;
        public float M31, M32, M33;

        public Matrix3(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
        {
            M11 = m11; M12 = m12; M13 = m13;
            M21 = m21; M22 = m22; M23 = m23;
            M31 = m31; M32 = m32; M33 = m33;
        }

        public static readonly Matrix3 Identity = new Matrix3(1, 0, 0, 0, 1, 0, 0, 0, 1);

        public static Matrix3 CreateTranslation(Vector2 t) => new Matrix3(1, 0, 0, 0, 1, 0, t.X, t.Y, 1);

        public static Matrix3 CreateScale(Vector2 s) => new Matrix3(s.X, 0, 0, 0, s.Y, 0, 0, 0, 1);

        /// <summary>Clockwise on screen (y points down) for positive angles.</summary>
        public static Matrix3 CreateRotationZ(float radians)
        {
            float c = MathF.Cos(radians), s = MathF.Sin(radians);
            return new Matrix3(c, s, 0, -s, c, 0, 0, 0, 1);
        }

        public static Matrix3 operator *(Matrix3 a, Matrix3 b) => new Matrix3(
            a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32, a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33,
            a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32, a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33,
            a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32, a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33);

        /// <summary>The inverse of an affine matrix (last column 0, 0, 1); a singular one gives zero scale.</summary>
        public Matrix3 AffineInverted()
        {
            float det = M11 * M22 - M12 * M21;
            if (det == 0) return new Matrix3(0, 0, 0, 0, 0, 0, 0, 0, 1);

            float i11 = M22 / det, i12 = -M12 / det, i21 = -M21 / det, i22 = M11 / det;
            return new Matrix3(i11, i12, 0, i21, i22, 0, -(M31 * i11 + M32 * i21), -(M31 * i12 + M32 * i22), 1);
        }
    }
}
