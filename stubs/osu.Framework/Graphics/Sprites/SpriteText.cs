// Stand-in for the osu! framework: a line of text and its font; headless, it holds the text and estimates its size.
using System;

namespace osu.Framework.Graphics.Sprites
{
    public readonly struct FontUsage : IEquatable<FontUsage>
    {
        public const float DEFAULT_SIZE = 20;

        public static FontUsage Default => new FontUsage(null);

        public string Family { get; }
        public float Size { get; }
        public string Weight { get; }
        public bool Italics { get; }
        public bool FixedWidth { get; }

        public FontUsage(string family = null, float size = DEFAULT_SIZE, string weight = null, bool italics = false, bool fixedWidth = false)
        {
            Family = family;
            Size = size;
            Weight = weight;
            Italics = italics;
            FixedWidth = fixedWidth;
        }

        /// <summary>A copy with the given parts changed.</summary>
        public FontUsage With(string family = null, float? size = null, string weight = null, bool? italics = null, bool? fixedWidth = null)
            => new FontUsage(family ?? Family, size ?? Size, weight ?? Weight, italics ?? Italics, fixedWidth ?? FixedWidth);

        public bool Equals(FontUsage o) => Family == o.Family && Size == o.Size && Weight == o.Weight && Italics == o.Italics && FixedWidth == o.FixedWidth;
        public override bool Equals(object obj) => obj is FontUsage f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(Family, Size, Weight, Italics, FixedWidth);
        public override string ToString() => $"{Family}-{Weight} {Size}";
    }

    /// <summary>
    /// Sizes itself to its text on the axes it is not relatively sized on: the font size high and, as an
    /// estimate without glyphs, half the font size wide per character.
    /// </summary>
    public partial class SpriteText : Drawable
    {
        private string text = string.Empty;

        public SpriteText()
        {
            AutoSizeAxesInternal = Axes.Both;
        }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? string.Empty;
                Invalidate(Invalidation.DrawNode);
            }
        }

        public FontUsage Font { get; set; } = FontUsage.Default;

        public bool Shadow { get; set; }

        public new Axes RelativeSizeAxes
        {
            get => base.RelativeSizeAxes;
            set
            {
                base.RelativeSizeAxes = value;
                AutoSizeAxesInternal = Axes.Both & ~value;
            }
        }

        internal override float ComputeAutoSize(int axis) => axis == 0 ? text.Length * Font.Size / 2 : Font.Size;

        public override string ToString() => $"{base.ToString()}: \"{text}\"";
    }
}
