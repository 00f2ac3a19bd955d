/*
 * Shows a planet tinted by one colour setting. The setting key is kept until load. At load the
 * config manager binds it to a local string bindable, and each hex value is turned into the
 * drawable's colour.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Configuration;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI.Settings.Preview
{
    /// <summary>
    /// A planet whose colour follows one of the planet colour settings.
    /// </summary>
    public partial class SettingsColorPlanet : Planet
    {
        private readonly YosoRulesetSetting setting;
        private readonly Bindable<string> hexColour = new Bindable<string>();

        public SettingsColorPlanet(YosoRulesetSetting setting)
            : base(Color4.White)
        {
            this.setting = setting;
        }

        [BackgroundDependencyLoader]
        private void load(YosoRulesetConfigManager rulesetConfig)
        {
            rulesetConfig.BindWith(setting, hexColour);
            // The true argument applies the current value at once. Colour tints the orbit ring
            // too; the body is built white, so it shows the setting's colour unchanged.
            hexColour.BindValueChanged(c => Colour = Colour4.FromHex(c.NewValue), true);
        }
    }
}
