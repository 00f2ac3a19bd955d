// Stand-in for the osu! game: a ruleset's settings, kept in the game's settings store under the ruleset's short name.
using System;
using System.ComponentModel;
using osu.Framework.Bindables;
using osu.Framework.Configuration;
using osu.Game.Configuration;

namespace osu.Game.Rulesets.Configuration
{
    public interface IRulesetConfigManager
    {
        bool Save();
    }

    public abstract class RulesetConfigManager<TLookup> : ConfigManager<TLookup>, IRulesetConfigManager
        where TLookup : struct, Enum
    {
        private readonly SettingsStore store;
        private readonly string section;
        private bool loaded;

        protected RulesetConfigManager(SettingsStore store, RulesetInfo ruleset, int? variant = null)
        {
            this.store = store;
            section = variant == null ? ruleset.ShortName : $"{ruleset.ShortName}.{variant}";
            Load();
            loaded = true;
        }

        protected override void PerformLoad()
        {
            if (store == null) return;

            foreach (var (key, text) in store.Query(section))
            {
                if (!Enum.TryParse(key, out TLookup lookup) || !ConfigStore.TryGetValue(lookup, out var bindable))
                    continue;

                var valueProperty = bindable.GetType().GetProperty(nameof(Bindable<int>.Value))!;
                valueProperty.SetValue(bindable, TypeDescriptor.GetConverter(valueProperty.PropertyType).ConvertFromInvariantString(text));
            }
        }

        protected override bool PerformSave()
        {
            if (store == null || !loaded) return false;

            // Every setting is written on each save, changed or not, as invariant-culture text;
            // osu! writes to its realm database only the settings changed since the last save.
            foreach (var (lookup, bindable) in ConfigStore)
                store.Write(section, lookup.ToString(), Convert.ToString(bindable.GetType().GetProperty(nameof(Bindable<int>.Value))!.GetValue(bindable), System.Globalization.CultureInfo.InvariantCulture));

            return true;
        }
    }
}
