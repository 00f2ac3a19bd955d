using System;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Extensions
{
    /// <summary>
    /// Angles are in degrees and turn clockwise on screen (y points down), like a drawable's
    /// rotation: 0 points right and 90 points down.
    /// </summary>
    public static class MathExtensions
    {
        /// <summary>
        /// Distance from a tile's centre to the next one, and the radius a planet orbits at.
        /// </summary>
        private const float tile_distance = 60;

        /// <summary>
        /// The fractional part, always in [0, 1): 1.25 gives 0.25 and -0.25 gives 0.75.
        /// </summary>
        public static float Fract(this float value) => value - MathF.Floor(value);

        /// <summary>
        /// Wraps an angle into [0, 360): -90 gives 270 and 360 gives 0.
        /// </summary>
        public static float GetSafeAngle(this float angle)
        {
            float safe = angle % 360;

            if (safe < 0)
                safe += 360;

            // A tiny negative angle rounds up to 360 when 360 is added.
            return safe >= 360 ? 0 : safe;
        }

        /// <summary>
        /// The point at the given distance and angle from origin.
        /// </summary>
        public static Vector2 Rotate(this Vector2 origin, float distance, float angle)
        {
            float radians = angle * MathF.PI / 180;
            return origin + new Vector2(MathF.Cos(radians), MathF.Sin(radians)) * distance;
        }

        /// <summary>
        /// Turns point around origin by the given angle.
        /// </summary>
        public static Vector2 RotateAround(Vector2 origin, Vector2 point, float angle)
        {
            float radians = angle * MathF.PI / 180;
            float cos = MathF.Cos(radians);
            float sin = MathF.Sin(radians);
            var d = point - origin;

            return origin + new Vector2(d.X * cos - d.Y * sin, d.X * sin + d.Y * cos);
        }

        /// <summary>
        /// Hue, saturation and value in [0, 1] (X, Y, Z) and alpha (W), the inverse of
        /// Color4.FromHsv.
        /// </summary>
        public static Vector4 ToHsv(this Color4 colour)
        {
            float max = MathF.Max(colour.R, MathF.Max(colour.G, colour.B));
            float min = MathF.Min(colour.R, MathF.Min(colour.G, colour.B));
            float delta = max - min;
            float hue = 0;

            if (delta > 0)
            {
                if (max == colour.R)
                    hue = ((colour.G - colour.B) / delta / 6).Fract();
                else if (max == colour.G)
                    hue = ((colour.B - colour.R) / delta + 2) / 6;
                else
                    hue = ((colour.R - colour.G) / delta + 4) / 6;
            }

            return new Vector4(hue, max == 0 ? 0 : delta / max, max, colour.A);
        }

        /// <summary>
        /// Where the path leaves a tile at position towards angle: one tile distance, plus
        /// extraDistance, away.
        /// </summary>
        public static Vector2 GetPathPartTailPosition(this Vector2 position, float angle, float extraDistance)
            => position.Rotate(tile_distance + extraDistance, angle);
    }
}
