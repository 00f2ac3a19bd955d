/*
 * A no-op legacy score simulator: it returns a multiplier of 1 for any mods and empty score
 * attributes for any beatmap.
 */
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Scoring.Legacy;

namespace osu.Game.Rulesets.Yoso.Difficulty
{
    public class YosoLegacyScoreSimulator : ILegacyScoreSimulator
    {
        public double GetLegacyScoreMultiplier(IReadOnlyList<Mod> mods, LegacyBeatmapConversionDifficultyInfo difficulty)
        {
            return 1;
        }

        public LegacyScoreAttributes Simulate(IWorkingBeatmap workingBeatmap, IBeatmap playableBeatmap)
        {
            return new LegacyScoreAttributes();
        }
    }
}
