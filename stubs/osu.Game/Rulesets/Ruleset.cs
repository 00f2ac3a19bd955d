// Stand-in for the osu! game: the class a ruleset plug-in derives from; the game asks it for the mode's parts.
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Configuration;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Configuration;
using osu.Game.Rulesets.Replays.Types;
using osu.Game.Rulesets.Scoring.Legacy;

namespace osu.Game.Rulesets
{
    public abstract partial class Ruleset
    {
        public RulesetInfo RulesetInfo { get; }

        protected Ruleset()
        {
            RulesetInfo = new RulesetInfo { Name = Description, ShortName = ShortName, OnlineID = (this as ILegacyRuleset)?.LegacyID ?? -1, RulesetType = GetType() };
        }

        public abstract string Description { get; }

        public abstract string ShortName { get; }

        public virtual IRulesetConfigManager CreateConfig(SettingsStore settings) => null;

        public virtual IConvertibleReplayFrame CreateConvertibleReplayFrame() => null;

        public virtual ILegacyScoreSimulator CreateLegacyScoreSimulator() => null;

        /// <summary>The ruleset's section of the settings overlay, or null for none.</summary>
        public virtual RulesetSettingsSubsection CreateSettings() => null;
    }

    public interface ILegacyRuleset
    {
        int LegacyID { get; }
    }
}
