/*
 * Describes a timed change to the floors from StartFloor to EndFloor, with optional position,
 * scale, rotation and opacity, and an easing.
 */
using osu.Framework.Graphics;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class MoveTileTransform
    {
        public int StartFloor { get; set; }

        public int EndFloor { get; set; }

        public int StartTime { get; set; }

        public int Duration { get; set; }

        public float? X { get; set; }

        public float? Y { get; set; }

        public float? ScaleX { get; set; }

        public float? ScaleY { get; set; }

        /// <summary>
        /// Unlike decoration scale, these values are used as given and not divided by 100. Returns
        /// null unless both axes are set.
        /// </summary>
        public Vector2? GetScale()
            => ScaleX is not null && ScaleY is not null ? new Vector2(ScaleX.Value, ScaleY.Value) : null;

        public float? RotationOffset { get; set; }

        public Easing Easing { get; set; }

        public float? Opacity { get; set; }
    }
}
