/*
 * Describes a timed move for a floor: optional X and Y, a frame of reference, an angle offset, a
 * duration and an easing.
 */
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.UI;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class PositionTransform
    {
        public float? X { get; set; }

        public float? Y { get; set; }

        public int Duration { get; set; }

        public Easing Easing { get; set; }

        public int StartTime { get; set; }

        public Relativity? RelativeTo { get; set; }

        public int Floor { get; set; }

        public float AngleOffset { get; set; }

        /// <summary>
        /// A mutable flag that stays false until other code sets it.
        /// </summary>
        public bool Completed { get; set; }
    }
}
