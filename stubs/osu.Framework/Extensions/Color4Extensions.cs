// Stand-in for the osu! framework: colour helpers the ruleset calls.
using System;
using osuTK.Graphics;

namespace osu.Framework.Extensions.Color4Extensions
{
    public static class Color4Extensions
    {
        /// <summary>#rrggbb, with the alpha byte added when the colour is not opaque.</summary>
        public static string ToHex(this Color4 colour)
        {
            static int b(float v) => (int)MathF.Round(Math.Clamp(v, 0, 1) * 255);
            var hex = $"#{b(colour.R):x2}{b(colour.G):x2}{b(colour.B):x2}";
            return colour.A < 1 ? hex + $"{b(colour.A):x2}" : hex;
        }

        public static Color4 Lighten(this Color4 colour, float amount)
        {
            float scale = 1 + amount;
            return new Color4(Math.Min(1, colour.R * scale), Math.Min(1, colour.G * scale), Math.Min(1, colour.B * scale), colour.A);
        }

        public static Color4 Opacity(this Color4 colour, float alpha) => new Color4(colour.R, colour.G, colour.B, alpha);
    }
}
