/*
 * Pairs a tile's appear and disappear animations, each with its own start time and duration.
 */
using osu.Game.Rulesets.Yoso.Objects;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class TrackAnimation
    {
        public TrackAppearAnimation AppearAnimation { get; set; }

        public int AppearStartTime { get; set; }

        public int AppearDuration { get; set; }

        public TrackDisappearAnimation DisappearAnimation { get; set; }

        public int DisappearStartTime { get; set; }

        public int DisappearDuration { get; set; }
    }
}
