// Stand-in for the osu! game: the settings overlay; headless it holds only the rulesets' settings sections.
using System.Collections.Generic;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Graphics.Containers;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets;

namespace osu.Game.Overlays
{
    /// <summary>Starts hidden. Holds, for each available ruleset, what its <see cref="Ruleset.CreateSettings"/> returns (when not null).</summary>
    public partial class SettingsOverlay : OverlayContainer
    {
        private readonly FillFlowContainer sectionsFlow;

        public IReadOnlyList<Drawable> Sections => sectionsFlow.Children;

        public SettingsOverlay()
        {
            RelativeSizeAxes = Axes.Y;
            Width = 400;
            Child = new OsuScrollContainer
            {
                RelativeSizeAxes = Axes.Both,
                Child = sectionsFlow = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                },
            };
        }

        [BackgroundDependencyLoader]
        private void load(RulesetStore rulesets)
        {
            foreach (var info in rulesets.AvailableRulesets)
            {
                RulesetSettingsSubsection section = info.CreateInstance().CreateSettings();
                if (section != null) sectionsFlow.Add(section);
            }
        }
    }
}
