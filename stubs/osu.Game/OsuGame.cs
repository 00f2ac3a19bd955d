// Stand-in for the osu! game: the game itself, headless, with its screens, overlays, rulesets, settings and beatmap library kept in a data folder.
using System.Collections.Generic;
using System.IO;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Game.Beatmaps;
using osu.Game.Configuration;
using osu.Game.Overlays;
using osu.Game.Rulesets;
using osu.Game.Screens;
using osu.Game.Screens.Menu;

namespace osu.Game
{
    /// <summary>
    /// Children, back to front: the screen stack (starting on <see cref="MainMenu"/>), the settings overlay and the
    /// dialog overlay (both hidden at start). Cached for the tree: this game, its rulesets, settings store, ruleset
    /// config cache, beatmap manager, screen stack and overlays.
    /// </summary>
    public partial class OsuGame : Framework.Game
    {
        /// <summary>Where the game keeps its settings and library between runs.</summary>
        public string DataPath { get; }

        public RulesetStore Rulesets { get; }

        public SettingsStore Settings { get; }

        public RulesetConfigCache RulesetConfigs { get; }

        /// <summary>The library, in <c>&lt;data&gt;/library</c>.</summary>
        public BeatmapManager BeatmapManager { get; }

        public OsuScreenStack ScreenStack { get; }

        public SettingsOverlay SettingsOverlay { get; }

        public DialogOverlay DialogOverlay { get; }

        public OsuGame(string dataPath)
        {
            DataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(DataPath);
            Rulesets = new RulesetStore();
            Settings = new SettingsStore(Path.Combine(DataPath, "settings.json"));
            RulesetConfigs = new RulesetConfigCache(Settings);
            BeatmapManager = new BeatmapManager(Path.Combine(DataPath, "library"), Rulesets);

            ScreenStack = new OsuScreenStack();
            ScreenStack.Push(new MainMenu());

            Children = new Drawable[]
            {
                ScreenStack,
                SettingsOverlay = new SettingsOverlay(),
                DialogOverlay = new DialogOverlay(),
            };
        }

        /// <summary>Hands the archives (.osz) to the beatmap manager; returns the imported sets.</summary>
        public List<BeatmapSetInfo> Import(params string[] paths) => BeatmapManager.Import(paths);

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            var dependencies = (DependencyContainer)base.CreateChildDependencies(parent);
            dependencies.CacheAs(typeof(OsuGame), this);
            dependencies.Cache(Rulesets);
            dependencies.Cache(Settings);
            dependencies.Cache(RulesetConfigs);
            dependencies.CacheAs<IRulesetConfigCache>(RulesetConfigs);
            dependencies.Cache(BeatmapManager);
            dependencies.Cache(ScreenStack);
            dependencies.Cache(SettingsOverlay);
            dependencies.Cache(DialogOverlay);
            dependencies.CacheAs<IDialogOverlay>(DialogOverlay);
            return dependencies;
        }
    }
}
