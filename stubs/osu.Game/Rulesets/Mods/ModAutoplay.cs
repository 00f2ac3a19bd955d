// Stand-in for the osu! game: the autoplay mod, whose replay plays the beatmap, and the mod interface for drawable rulesets.
using System.Collections.Generic;
using System.Linq;
using osu.Game.Beatmaps;
using osu.Game.Replays;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.UI;
using osu.Game.Scoring;

namespace osu.Game.Rulesets.Mods
{
    /// <summary>A ruleset's autoplay overrides <see cref="CreateReplayData"/> with its auto generator's replay.</summary>
    public abstract class ModAutoplay : Mod
    {
        public override string Name => "Autoplay";

        public override string Acronym => "AT";

        public override ModType Type => ModType.Automation;

        public virtual ModReplayData CreateReplayData(IBeatmap beatmap, IReadOnlyList<Mod> mods) => new ModReplayData(new Replay());

        public Score CreateAutoplayScore(IBeatmap beatmap, IReadOnlyList<Mod> mods)
        {
            var data = CreateReplayData(beatmap, mods);

            return new Score
            {
                Replay = data.Replay,
                ScoreInfo =
                {
                    User = data.User,
                    BeatmapInfo = beatmap.BeatmapInfo,
                    Ruleset = beatmap.BeatmapInfo?.Ruleset,
                    Mods = mods?.ToArray() ?? new Mod[] { this },
                },
            };
        }
    }

    public class ModReplayData
    {
        public readonly Replay Replay;

        /// <summary>The name the replay is credited to.</summary>
        public readonly string User;

        public ModReplayData(Replay replay, string user = "Autoplay")
        {
            Replay = replay;
            User = user;
        }
    }

    /// <summary>A mod that changes the drawable ruleset once it is made (applied when it loads).</summary>
    public interface IApplicableToDrawableRuleset<TObject>
        where TObject : HitObject
    {
        void ApplyToDrawableRuleset(DrawableRuleset<TObject> drawableRuleset);
    }
}
