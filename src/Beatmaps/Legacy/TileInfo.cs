/*
 * Holds per-floor data: animation, hold info, beat length, pause and angle offset.
 */
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class TileInfo
    {
        public int Floor { get; set; }

        public TrackAnimation Animation { get; set; }

        public HoldInfo HoldInfo { get; set; } = new HoldInfo();
        public double BeatLength { get; set; }

        public double Pause { get; set; }

        /// <summary>
        /// True only when Pause is positive; zero or a negative value means there is no pause.
        /// </summary>
        public bool HasPause => Pause > 0;

        public float AngleOffset { get; set; }
    }
}
