/*
 * Adds a Yoso section to the gameplay settings holding one checkbox bound to the ruleset's
 * ShowPlanetOrbit setting.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Localisation;
using osu.Game.Overlays.Settings;
using osu.Game.Overlays.Settings.Sections.Gameplay;
using osu.Game.Rulesets.Yoso.Configuration;

namespace osu.Game.Rulesets.Yoso.UI
{
    public class YosoSettingsSubsection : RulesetSettingsSubsection
    {
        protected override string Header => "Yoso";

        public YosoSettingsSubsection(Ruleset ruleset)
            : base(ruleset)
        {
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            // The cast expects this ruleset's config manager; the checkbox's Current is taken from
            // it, so toggling writes the setting directly.
            var config = (YosoRulesetConfigManager)Config;

            Children = new Drawable[]
            {
                new SettingsCheckbox
                {
                    LabelText = "Show planet orbit",
                    Current = config.GetBindable<bool>(YosoRulesetSetting.ShowPlanetOrbit),
                },
            };
        }
    }
}
