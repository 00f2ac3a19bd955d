/*
 * Builds an automatic replay that presses on every tile's start time, alternating the two hit
 * actions, and releases shortly after; an empty beatmap yields an empty replay and any non-Tile
 * object throws.
 */
using System;
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Replays;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Replays;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Objects;

namespace osu.Game.Rulesets.Yoso.Replays
{
    public class YosoAutoGenerator : AutoGenerator
    {
        public new YosoBeatmap Beatmap => (YosoBeatmap)base.Beatmap;

        protected Replay Replay;

        public YosoAutoGenerator(IBeatmap beatmap)
            : base(beatmap)
        {
            Replay = new Replay();
        }

        protected List<ReplayFrame> Frames => Replay.Frames;

        public override Replay Generate()
        {
            if (Beatmap.HitObjects.Count == 0)
                return Replay;

            bool firstIsClick = true;

            // Two idle frames come first: one far before the map and one a second before the first
            // object.
            Frames.Add(new YosoReplayFrame(-100000, Array.Empty<YosoAction>()));
            Frames.Add(new YosoReplayFrame(Beatmap.HitObjects[0].StartTime - 1000, Array.Empty<YosoAction>()));

            for (int i = 0; i < Beatmap.HitObjects.Count; i++)
            {
                var h = Beatmap.HitObjects[i];
                var endtime = h.StartTime + 2;

                switch (h)
                {
                    case Tile _:
                    {
                        Frames.Add(new YosoReplayFrame(h.StartTime, firstIsClick ? YosoAction.Hit : YosoAction.HitAdditional));
                        break;
                    }
                    default:
                    {
                        throw new InvalidOperationException("Unknown hit object type.");
                    }
                }

                var nextObj = GetNextObject(i);
                // Release comes 100 ms after endtime unless the next object is closer; then it
                // falls 90% of the way there, e.g. a tile at 1000 and the next at 1050 give
                // endtime 1002, gap 43.2 and a release at 1045.2, before the next press.
                var gap = nextObj == null || nextObj.StartTime > endtime + 100 ? 100 : (nextObj.StartTime - endtime) * 0.9;

                Frames.Add(new YosoReplayFrame(endtime + gap));

                firstIsClick = !firstIsClick;
            }

            return Replay;
        }
    }
}
