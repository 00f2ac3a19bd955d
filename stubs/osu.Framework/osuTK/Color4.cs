// Stand-in for the osu! framework (osuTK): an RGBA colour of floats, written from the ruleset's callers.
using System;

namespace osuTK.Graphics
{
    public struct Color4 : IEquatable<Color4>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public Color4(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color4(byte r, byte g, byte b, byte a) : this(r / 255f, g / 255f, b / 255f, a / 255f) { }

        public static Color4 Transparent => new Color4(1f, 1f, 1f, 0f);
        public static Color4 White => new Color4(1f, 1f, 1f, 1f);
        public static Color4 Black => new Color4(0f, 0f, 0f, 1f);
        public static Color4 Red => new Color4(1f, 0f, 0f, 1f);
        public static Color4 Lime => new Color4(0f, 1f, 0f, 1f);
        public static Color4 Yellow => new Color4(1f, 1f, 0f, 1f);
        public static Color4 Cyan => new Color4(0f, 1f, 1f, 1f);
        public static Color4 LightCyan => new Color4((byte)224, 255, 255, 255);
        public static Color4 DarkCyan => new Color4((byte)0, 139, 139, 255);
        public static Color4 DeepSkyBlue => new Color4((byte)0, 191, 255, 255);
        public static Color4 Gray => new Color4((byte)128, 128, 128, 255);

        public Vector4 ToVector() => new Vector4(R, G, B, A);

        /// <summary>Hue, saturation and value in [0, 1] (X, Y, Z), alpha in W.</summary>
        public static Color4 FromHsv(Vector4 hsv)
        {
            float h = (hsv.X - MathF.Floor(hsv.X)) * 6, s = hsv.Y, v = hsv.Z;
            int i = (int)MathF.Floor(h) % 6;
            float f = h - MathF.Floor(h), p = v * (1 - s), q = v * (1 - f * s), t = v * (1 - (1 - f) * s);
            return i switch
            {
                0 => new Color4(v, t, p, hsv.W),
                1 => new Color4(q, v, p, hsv.W),
                2 => new Color4(p, v, t, hsv.W),
                3 => new Color4(p, q, v, hsv.W),
                4 => new Color4(t, p, v, hsv.W),
                _ => new Color4(v, p, q, hsv.W),
            };
        }

        public static bool operator ==(Color4 a, Color4 b) => a.Equals(b);
        public static bool operator !=(Color4 a, Color4 b) => !a.Equals(b);

        public bool Equals(Color4 other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color4 c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        /// <summary>
        /// Prints as "(R: r, G: g, B: b, A: a)" here. osuTK prints "{(R, G, B, A) = (r, g, b, a)}".
        /// </summary>
        public override string ToString() => $"(R: {R}, G: {G}, B: {B}, A: {A})";
    }
}
