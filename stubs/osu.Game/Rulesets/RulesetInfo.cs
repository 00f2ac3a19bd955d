// Stand-in for the osu! game: the rulesets the game knows, found in the assemblies beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace osu.Game.Rulesets
{
    public class RulesetInfo
    {
        public string ShortName { get; set; }
        public string Name { get; set; }
        public int OnlineID { get; set; } = -1;
        public Type RulesetType { get; set; }

        public Ruleset CreateInstance() => (Ruleset)Activator.CreateInstance(RulesetType);

        public override string ToString() => Name ?? ShortName;
    }

    public class RulesetStore
    {
        public IEnumerable<RulesetInfo> AvailableRulesets { get; }

        /// <summary>Loads every osu.Game.Rulesets.*.dll in the folder and lists the rulesets they hold.</summary>
        public RulesetStore(string folder = null)
        {
            folder ??= AppContext.BaseDirectory;

            foreach (var file in Directory.GetFiles(folder, "osu.Game.Rulesets.*.dll"))
            {
                if (!file.EndsWith(".Tests.dll", StringComparison.Ordinal))
                    Assembly.LoadFrom(file);
            }

            AvailableRulesets = AppDomain.CurrentDomain.GetAssemblies()
                                         .Where(a => a.GetName().Name?.StartsWith("osu.Game.Rulesets.", StringComparison.Ordinal) == true)
                                         .SelectMany(a => a.GetTypes())
                                         .Where(t => t.IsSubclassOf(typeof(Ruleset)) && !t.IsAbstract)
                                         .Select(t => Activator.CreateInstance(t) is Ruleset r ? r.RulesetInfo : null)
                                         .Where(r => r != null)
                                         .ToList();
        }
    }
}
