/*
 * Describes a timed rotation with an end angle, easing and frame of reference; as a struct it is
 * copied on assignment.
 */
using osu.Framework.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public struct RotationTransform
    {
        public float EndRotation { get; set; }

        public float ActionRotation { get; set; }

        public int Duration { get; set; }

        public Easing Easing { get; set; }

        public Relativity RelativeTo { get; set; }

        public int StartTime { get; set; }
    }
}
