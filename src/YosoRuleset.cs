using System;
using System.Collections.Generic;
using osu.Framework.Input.Bindings;
using osu.Game.Beatmaps;
using osu.Game.Configuration;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Configuration;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Replays.Types;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Scoring.Legacy;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.UI;
using osu.Game.Rulesets.Yoso.Difficulty;
using osu.Game.Rulesets.Yoso.Mods;
using osu.Game.Rulesets.Yoso.Replays;
using osu.Game.Rulesets.Yoso.Scoring;
using osu.Game.Rulesets.Yoso.UI;
using osu.Game.Rulesets.Yoso.UI.Settings;

namespace osu.Game.Rulesets.Yoso
{
    public class YosoRuleset : Ruleset, ILegacyRuleset
    {
        /// <summary>
        /// The .osu "Mode:" of converted beatmaps, and the ruleset's legacy and online id. It must
        /// not be one of the built-in modes 0 to 3.
        /// </summary>
        public const int ID = 7;

        /// <summary>
        /// The release tag of this build, compared with the changelog's release tags.
        /// </summary>
        public const string RULESET_VERSION = "1.0.0";

        /// <summary>
        /// Written into a converted beatmap's tags next to the level's hash. A beatmap whose tags
        /// lack it was converted by another converter version: it is unsupported and is converted
        /// again.
        /// </summary>
        public const string SUPPORTED_CONVERTER_VERSION = "converter-1";

        public override string Description => "Yoso";

        public override string ShortName => "yoso";

        public int LegacyID => ID;

        public override IBeatmapConverter CreateBeatmapConverter(IBeatmap beatmap) => new YosoBeatmapConverter(beatmap, this);

        public override DrawableRuleset CreateDrawableRulesetWith(IBeatmap beatmap, IReadOnlyList<Mod> mods = null) => new DrawableYosoRuleset(this, beatmap, mods);

        /// <summary>
        /// Autoplay is the only mod.
        /// </summary>
        public override IEnumerable<Mod> GetModsFor(ModType type) => type == ModType.Automation ? new Mod[] { new YosoModAutoplay() } : Array.Empty<Mod>();

        public override IRulesetConfigManager CreateConfig(SettingsStore settings) => new YosoRulesetConfigManager(settings, RulesetInfo);

        public override RulesetSettingsSubsection CreateSettings() => new YosoSettingsSubsection(this);

        public override HealthProcessor CreateHealthProcessor(double drainStartTime) => new YosoHealthProcessor();

        public override IConvertibleReplayFrame CreateConvertibleReplayFrame() => new YosoReplayFrame();

        public override ILegacyScoreSimulator CreateLegacyScoreSimulator() => new YosoLegacyScoreSimulator();

        public override IEnumerable<KeyBinding> GetDefaultKeyBindings(int variant = 0) => new[]
        {
            new KeyBinding(InputKey.Z, YosoAction.Hit),
            new KeyBinding(InputKey.X, YosoAction.HitAdditional),
        };
    }
}
