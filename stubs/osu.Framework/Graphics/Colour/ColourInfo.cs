// Stand-in for the osu! framework: a drawable's colour, one colour or a gradient of four corners.
using System;
using osuTK.Graphics;

namespace osu.Framework.Graphics.Colour
{
    /// <summary>
    /// A drawable's colour as four sRGB corners, with one colour repeated in all four for a plain
    /// fill, and conversions to and from osuTK's Color4 and the framework's Colour4.
    /// </summary>
    public struct SRGBColour : IEquatable<SRGBColour>
    {
        public Color4 SRGB;

        public SRGBColour(Color4 colour)
        {
            SRGB = colour;
        }

        public float Alpha => SRGB.A;

        public osuTK.Vector4 ToVector() => SRGB.ToVector();

        public static implicit operator SRGBColour(Color4 colour) => new SRGBColour(colour);
        public static implicit operator Color4(SRGBColour colour) => colour.SRGB;

        public bool Equals(SRGBColour other) => SRGB.Equals(other.SRGB);
        public override bool Equals(object obj) => obj is SRGBColour c && Equals(c);
        public override int GetHashCode() => SRGB.GetHashCode();
        public override string ToString() => SRGB.ToString();
    }

    public struct ColourInfo : IEquatable<ColourInfo>
    {
        public SRGBColour TopLeft;
        public SRGBColour BottomLeft;
        public SRGBColour TopRight;
        public SRGBColour BottomRight;

        public static ColourInfo SingleColour(SRGBColour colour) => new ColourInfo { TopLeft = colour, BottomLeft = colour, TopRight = colour, BottomRight = colour };

        public static ColourInfo GradientVertical(Color4 top, Color4 bottom) => new ColourInfo { TopLeft = top, TopRight = top, BottomLeft = bottom, BottomRight = bottom };

        public bool HasSingleColour => TopLeft.Equals(BottomLeft) && TopLeft.Equals(TopRight) && TopLeft.Equals(BottomRight);

        public SRGBColour AverageColour
        {
            get
            {
                Color4 a = TopLeft, b = BottomLeft, c = TopRight, d = BottomRight;
                return new Color4((a.R + b.R + c.R + d.R) / 4, (a.G + b.G + c.G + d.G) / 4, (a.B + b.B + c.B + d.B) / 4, (a.A + b.A + c.A + d.A) / 4);
            }
        }

        /// <summary>The largest alpha of the four corners.</summary>
        public float MaxAlpha => Math.Max(Math.Max(TopLeft.Alpha, BottomLeft.Alpha), Math.Max(TopRight.Alpha, BottomRight.Alpha));

        public ColourInfo MultiplyAlpha(float alpha)
        {
            static SRGBColour mul(SRGBColour c, float a) => new Color4(c.SRGB.R, c.SRGB.G, c.SRGB.B, c.SRGB.A * a);
            return new ColourInfo { TopLeft = mul(TopLeft, alpha), BottomLeft = mul(BottomLeft, alpha), TopRight = mul(TopRight, alpha), BottomRight = mul(BottomRight, alpha) };
        }

        public static implicit operator ColourInfo(Color4 colour) => SingleColour(colour);
        public static implicit operator ColourInfo(Colour4 colour) => SingleColour((Color4)colour);
        public static implicit operator ColourInfo(SRGBColour colour) => SingleColour(colour);

        /// <summary>The single colour; a gradient gives its average.</summary>
        public static implicit operator Color4(ColourInfo colour) => colour.HasSingleColour ? colour.TopLeft : colour.AverageColour;

        public bool Equals(ColourInfo other) => TopLeft.Equals(other.TopLeft) && BottomLeft.Equals(other.BottomLeft) && TopRight.Equals(other.TopRight) && BottomRight.Equals(other.BottomRight);
        public override bool Equals(object obj) => obj is ColourInfo c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(TopLeft, BottomLeft, TopRight, BottomRight);
    }
}
