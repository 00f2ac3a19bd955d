// Stand-in for the osu! game: the game itself, headless, with its rulesets and its settings kept in a data folder.
using System.IO;
using osu.Framework.Allocation;
using osu.Game.Configuration;
using osu.Game.Rulesets;

namespace osu.Game
{
    public partial class OsuGame : Framework.Game
    {
        /// <summary>Where the game keeps its settings and library between runs.</summary>
        public string DataPath { get; }

        public RulesetStore Rulesets { get; }

        public SettingsStore Settings { get; }

        public OsuGame(string dataPath)
        {
            DataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(DataPath);
            Rulesets = new RulesetStore();
            Settings = new SettingsStore(Path.Combine(DataPath, "settings.json"));
        }

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            var dependencies = (DependencyContainer)base.CreateChildDependencies(parent);
            dependencies.Cache(Rulesets);
            dependencies.Cache(Settings);
            return dependencies;
        }
    }
}
