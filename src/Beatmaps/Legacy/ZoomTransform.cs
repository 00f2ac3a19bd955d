/*
 * Describes a timed zoom change with a duration and easing; as a struct it is copied on
 * assignment.
 */
using osu.Framework.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public struct ZoomTransform
    {
        public float Zoom { get; set; }

        public double Duration { get; set; }

        public Easing Easing { get; set; }

        public int StartTime { get; set; }
    }
}
