// Stand-in for the osu! game: simulation of a legacy score for conversion to the current scoring.
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Mods;

namespace osu.Game.Rulesets.Scoring.Legacy
{
    public interface ILegacyScoreSimulator
    {
        double GetLegacyScoreMultiplier(IReadOnlyList<Mod> mods, LegacyBeatmapConversionDifficultyInfo difficulty);

        LegacyScoreAttributes Simulate(IWorkingBeatmap workingBeatmap, IBeatmap playableBeatmap);
    }

    public class LegacyScoreAttributes
    {
        public int MaxCombo;
        public long ComboScore;
    }
}
