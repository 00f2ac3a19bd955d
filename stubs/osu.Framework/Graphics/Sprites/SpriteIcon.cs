// Stand-in for the osu! framework: an icon glyph from an icon font (headless: the glyph is only recorded).
using System;

namespace osu.Framework.Graphics.Sprites
{
    public readonly struct IconUsage : IEquatable<IconUsage>
    {
        public char Icon { get; }
        public string Family { get; }
        public string Weight { get; }

        public IconUsage(char icon, string family = null, string weight = null)
        {
            Icon = icon;
            Family = family;
            Weight = weight;
        }

        public bool Equals(IconUsage o) => Icon == o.Icon && Family == o.Family && Weight == o.Weight;
        public override bool Equals(object obj) => obj is IconUsage i && Equals(i);
        public override int GetHashCode() => HashCode.Combine(Icon, Family, Weight);
        public override string ToString() => $"{Family}-{Weight} U+{(int)Icon:X4}";
    }

    public partial class SpriteIcon : Drawable
    {
        public IconUsage Icon { get; set; }

        public bool Shadow { get; set; }
    }

    /// <summary>The Font Awesome glyphs the ruleset names (their code points in the Font Awesome font).</summary>
    public static class FontAwesome
    {
        public static class Solid
        {
            private static IconUsage get(int icon) => new IconUsage((char)icon, "FontAwesome", "Solid");

            public static IconUsage ExclamationTriangle => get(0xf071);
            public static IconUsage FolderOpen => get(0xf07c);
        }

        public static class Regular
        {
            private static IconUsage get(int icon) => new IconUsage((char)icon, "FontAwesome", "Regular");

            public static IconUsage TrashAlt => get(0xf2ed);
        }
    }
}
