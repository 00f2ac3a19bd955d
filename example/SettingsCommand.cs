// The `settings` and `links` commands: the ruleset's settings section, as a user reaches it in the settings overlay.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Testing;
using osu.Game;
using osu.Game.Graphics.UserInterfaceV2;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.Yoso.UI.Settings;
using osu.Game.Rulesets.Yoso.UI.Settings.Preview;
using osu.Framework.Extensions.Color4Extensions;
using osuTK.Graphics;

namespace Yoso.Example
{
    /// <summary>
    /// Drives the ruleset's settings section through its controls and then reads back what the
    /// config stored.
    /// </summary>
    public static class SettingsCommand
    {
        /// <summary>Shows the settings overlay and waits for the ruleset's section to load.</summary>
        public static YosoSettingsSubsection OpenSection(HeadlessGameRunner runner)
        {
            ((OsuGame)runner.Game).SettingsOverlay.Show();
            // Waits for the section to load, then two more frames so its controls exist before
            // Find and the callers search them.
            runner.RunUntil(() => runner.ChildrenOfType<YosoSettingsSubsection>().Any(s => s.IsLoaded), description: "the Yoso settings section");
            runner.StepFrames(2);
            return runner.Find<YosoSettingsSubsection>();
        }

        public static void Run(HeadlessGameRunner runner, IReadOnlyDictionary<string, string> options)
        {
            var section = OpenSection(runner);

            // The options go through the controls' Current bindables, as a user's edits would, not
            // into the config directly; Colour4.FromHex and int.Parse throw on a malformed value.
            if (options.TryGetValue("main-colour", out string main))
                pickerOf(section, "Main planet color").Current.Value = Colour4.FromHex(main);
            if (options.TryGetValue("secondary-colour", out string secondary))
                pickerOf(section, "Secondary planet color").Current.Value = Colour4.FromHex(secondary);
            if (options.TryGetValue("max-texture-size", out string size))
                section.ChildrenOfType<SettingsSlider<int>>().Single(s => s.LabelText == "Limit texture size").Current.Value = int.Parse(size);

            // Two frames let the bindable changes reach the stored settings and the preview
            // planets before they are read.
            runner.StepFrames(2);

            var config = (YosoRulesetConfigManager)((OsuGame)runner.Game).RulesetConfigs.GetConfigFor(new YosoRuleset());
            Console.WriteLine("Stored settings:");
            // Every setting is read as a string except MaxTextureSize, which is read as an int.
            foreach (var setting in Enum.GetValues<YosoRulesetSetting>())
                Console.WriteLine($"  {setting}: {(setting == YosoRulesetSetting.MaxTextureSize ? config.Get<int>(setting) : config.Get<string>(setting))}");

            Console.WriteLine("Preview planets:");
            // The preview planets' colours show whether the picked colours reached the preview.
            foreach (var planet in section.ChildrenOfType<SettingsColorPlanet>())
                Console.WriteLine($"  {((Color4)planet.Colour).ToHex()}");
        }

        /// <summary>
        /// The picker is found through the label of the selector that holds it; Single throws when
        /// no selector or more than one carries that label.
        /// </summary>
        private static OsuColourPicker pickerOf(YosoSettingsSubsection section, string label)
            => section.ChildrenOfType<PlanetColorSelector>().Single(s => s.LabelText == label).ChildrenOfType<OsuColourPicker>().Single();
    }
}
