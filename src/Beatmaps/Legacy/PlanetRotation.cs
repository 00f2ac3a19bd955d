/*
 * Ties an easing and a part count to a floor; Parts starts at one.
 */
using osu.Framework.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class PlanetRotation
    {
        public int Floor { get; set; }

        public Easing Easing { get; set; }

        public int Parts { get; set; } = 1;
    }
}
