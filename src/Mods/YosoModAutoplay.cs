/*
 * Builds the autoplay replay by handing the beatmap to YosoAutoGenerator and wrapping the frames
 * it generates.
 */
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Yoso.Replays;

namespace osu.Game.Rulesets.Yoso.Mods
{
    public class YosoModAutoplay : ModAutoplay
    {
        public override ModReplayData CreateReplayData(IBeatmap beatmap, IReadOnlyList<Mod> mods)
            => new ModReplayData(new YosoAutoGenerator(beatmap).Generate());
    }
}
