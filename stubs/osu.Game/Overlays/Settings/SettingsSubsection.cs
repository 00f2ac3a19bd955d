// Stand-in for the osu! game: a settings subsection (header and a column of controls) and a ruleset's subsection with its config.
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Game.Configuration;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Configuration;
using osuTK;

namespace osu.Game.Overlays.Settings
{
    /// <summary>Children go into <see cref="FlowContent"/>, below the header.</summary>
    public abstract partial class SettingsSubsection : FillFlowContainer
    {
        protected readonly FillFlowContainer FlowContent;

        private readonly OsuSpriteText header;

        protected abstract LocalisableString Header { get; }

        protected override Container<Drawable> Content => FlowContent;

        protected SettingsSubsection()
        {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
            Direction = FillDirection.Vertical;

            AddInternal(header = new OsuSpriteText { Font = OsuFont.GetFont(size: 20, weight: FontWeight.Bold) });
            AddInternal(FlowContent = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new Vector2(0, 8),
            });
        }

        [BackgroundDependencyLoader]
        private void load() => header.Text = Header;

        public override string ToString() => $"{GetType().Name}: {Header}";
    }

    /// <summary>
    /// <see cref="Config"/> is the ruleset's config from the game's <see cref="IRulesetConfigCache"/> (made with
    /// <see cref="Ruleset.CreateConfig"/> when there is none); it is set before the subclass loads and is cached for
    /// the children as its own type.
    /// </summary>
    public abstract partial class RulesetSettingsSubsection : SettingsSubsection
    {
        private readonly Ruleset ruleset;

        protected IRulesetConfigManager Config { get; private set; }

        protected RulesetSettingsSubsection(Ruleset ruleset)
        {
            this.ruleset = ruleset;
        }

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            var dependencies = new DependencyContainer(base.CreateChildDependencies(parent));

            Config = parent.Get<IRulesetConfigCache>()?.GetConfigFor(ruleset) ?? ruleset.CreateConfig(parent.Get<SettingsStore>());
            if (Config != null) dependencies.CacheAs(Config.GetType(), Config);

            return dependencies;
        }
    }
}
