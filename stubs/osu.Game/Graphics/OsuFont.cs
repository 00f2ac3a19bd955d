// Stand-in for the osu! game: the game's font (one family, several weights) as framework font usages.
using osu.Framework.Graphics.Sprites;

namespace osu.Game.Graphics
{
    public enum FontWeight
    {
        Light,
        Regular,
        Medium,
        SemiBold,
        Bold,
        Black,
    }

    public static class OsuFont
    {
        public const float DEFAULT_FONT_SIZE = 16;

        public const string FAMILY = "Torus";

        public static FontUsage Default => GetFont();

        public static FontUsage GetFont(float size = DEFAULT_FONT_SIZE, FontWeight weight = FontWeight.Medium, bool italics = false, bool fixedWidth = false)
            => new FontUsage(FAMILY, size, weight.ToString(), italics, fixedWidth);
    }
}
