// Stand-in for the osu! game: one config per ruleset for the whole game, so every part that asks shares its bindables.
using System.Collections.Generic;
using osu.Game.Configuration;
using osu.Game.Rulesets.Configuration;

namespace osu.Game.Rulesets
{
    public interface IRulesetConfigCache
    {
        /// <summary>The ruleset's config (made on first use with <see cref="Ruleset.CreateConfig"/>), or null if it has none.</summary>
        IRulesetConfigManager GetConfigFor(Ruleset ruleset);
    }

    public class RulesetConfigCache : IRulesetConfigCache
    {
        private readonly SettingsStore settings;
        private readonly Dictionary<string, IRulesetConfigManager> configs = new Dictionary<string, IRulesetConfigManager>();

        public RulesetConfigCache(SettingsStore settings)
        {
            this.settings = settings;
        }

        public IRulesetConfigManager GetConfigFor(Ruleset ruleset)
        {
            string key = ruleset.RulesetInfo.ShortName ?? ruleset.GetType().FullName!;

            lock (configs)
            {
                if (!configs.TryGetValue(key, out var config))
                    configs[key] = config = ruleset.CreateConfig(settings);

                return config;
            }
        }
    }
}
