// Stand-in for the osu! framework: the framework's own colour type, convertible to and from osuTK's Color4.
using System;
using System.Globalization;
using osu.Framework.Extensions.Color4Extensions;
using osuTK.Graphics;

namespace osu.Framework.Graphics
{
    /// <summary>
    /// A colour as four float channels, converted to and from osuTK's Color4 channel by channel and
    /// written out as hex.
    /// </summary>
    public readonly struct Colour4 : IEquatable<Colour4>
    {
        public readonly float R;
        public readonly float G;
        public readonly float B;
        public readonly float A;

        public Colour4(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Colour4 Transparent => Color4.Transparent;
        public static Colour4 White => Color4.White;
        public static Colour4 Black => Color4.Black;

        /// <summary>Reads #rgb, #rgba, #rrggbb or #rrggbbaa, with or without the '#'.</summary>
        public static Colour4 FromHex(string hex)
        {
            var s = hex.StartsWith('#') ? hex[1..] : hex;
            if (s.Length is 3 or 4)
                s = string.Join("", Array.ConvertAll(s.ToCharArray(), c => new string(c, 2)));
            if (s.Length is not (6 or 8))
                throw new ArgumentException($"{hex} is not a valid colour hex string.", nameof(hex));

            byte part(int i) => byte.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Colour4(part(0) / 255f, part(1) / 255f, part(2) / 255f, s.Length == 8 ? part(3) / 255f : 1);
        }

        public string ToHex() => ((Color4)this).ToHex();

        public static implicit operator Color4(Colour4 c) => new Color4(c.R, c.G, c.B, c.A);
        public static implicit operator Colour4(Color4 c) => new Colour4(c.R, c.G, c.B, c.A);

        public bool Equals(Colour4 other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Colour4 c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public override string ToString() => ToHex();
    }
}
