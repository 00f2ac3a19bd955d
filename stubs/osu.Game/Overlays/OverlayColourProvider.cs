// Stand-in for the osu! game: the colours of an overlay, all taken from one hue per scheme.
using System;
using osuTK.Graphics;

namespace osu.Game.Overlays
{
    public enum OverlayColourScheme
    {
        Red,
        Pink,
        Orange,
        Lime,
        Green,
        Purple,
        Blue,
        Plum,
    }

    /// <summary>
    /// This stub offers only three colours, whereas osu!'s OverlayColourProvider has many more,
    /// such as Colour2, Colour4 and the Background shades.
    /// </summary>
    public class OverlayColourProvider
    {
        public OverlayColourScheme ColourScheme { get; }

        public OverlayColourProvider(OverlayColourScheme colourScheme)
        {
            ColourScheme = colourScheme;
        }

        /// <summary>The main accent.</summary>
        public Color4 Colour1 => fromHsl(0.7f, 0.6f);

        /// <summary>A darker, less saturated accent (lines, separators).</summary>
        public Color4 Colour3 => fromHsl(0.4f, 0.4f);

        /// <summary>A bright highlight.</summary>
        public Color4 Highlight1 => fromHsl(1, 0.7f);

        private float hue => ColourScheme switch
        {
            OverlayColourScheme.Red => 0,
            OverlayColourScheme.Pink => 333,
            OverlayColourScheme.Orange => 40,
            OverlayColourScheme.Lime => 90,
            OverlayColourScheme.Green => 125,
            OverlayColourScheme.Purple => 255,
            OverlayColourScheme.Blue => 200,
            _ => 320,
        };

        private Color4 fromHsl(float saturation, float lightness)
        {
            float c = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            float h = hue / 60;
            float x = c * (1 - Math.Abs(h % 2 - 1));
            float m = lightness - c / 2;

            var (r, g, b) = (int)h switch
            {
                0 => (c, x, 0f),
                1 => (x, c, 0f),
                2 => (0f, c, x),
                3 => (0f, x, c),
                4 => (x, 0f, c),
                _ => (c, 0f, x),
            };

            return new Color4(r + m, g + m, b + m, 1);
        }
    }
}
