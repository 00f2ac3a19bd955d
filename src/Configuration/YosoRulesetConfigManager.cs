using osu.Game.Configuration;
using osu.Game.Rulesets.Configuration;

namespace osu.Game.Rulesets.Yoso.Configuration
{
    public class YosoRulesetConfigManager : RulesetConfigManager<YosoRulesetSetting>
    {
        public YosoRulesetConfigManager(SettingsStore settings, RulesetInfo ruleset, int? variant = null)
            : base(settings, ruleset, variant)
        {
        }

        protected override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            // Planet colours are hex strings, as the colour pickers write them.
            SetDefault(YosoRulesetSetting.MainPlanetColor, "#ff4040");
            SetDefault(YosoRulesetSetting.SecondaryPlanetColor, "#4080ff");
            // The largest side of a storyboard texture, in pixels.
            SetDefault(YosoRulesetSetting.MaxTextureSize, 2048, 256, 8192);
        }
    }

    public enum YosoRulesetSetting
    {
        MainPlanetColor,
        SecondaryPlanetColor,
        MaxTextureSize
    }
}
