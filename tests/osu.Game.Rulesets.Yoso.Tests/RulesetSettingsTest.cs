/*
 * Checks the Yoso ruleset's settings and the parts it hands to the game. A colour picked in the
 * settings section reaches the config, the preview planet and a later game on the same data
 * folder. The texture size slider clamps its value, and the ruleset's factory methods return Yoso
 * types. The health processor scales results by its multiplier, and difficulty attributes
 * round-trip through their database form.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Input.Bindings;
using osu.Framework.Testing;
using osu.Game.Graphics.UserInterfaceV2;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.Yoso.Difficulty;
using osu.Game.Rulesets.Yoso.Replays;
using osu.Game.Rulesets.Yoso.Scoring;
using osu.Game.Rulesets.Yoso.UI.Settings;
using osu.Game.Rulesets.Yoso.UI.Settings.Preview;
using osuTK.Graphics;
using Xunit;
using Yoso.Example;

namespace osu.Game.Rulesets.Yoso.Tests
{
    public class RulesetSettingsTest
    {
        [Fact]
        public void PickedColourReachesTheConfigAndThePreviewPlanet()
        {
            using var game = new HeadlessGame();
            var section = SettingsCommand.OpenSection(game.Runner);

            section.ChildrenOfType<PlanetColorSelector>().Single(s => s.LabelText == "Secondary planet color")
                   .ChildrenOfType<OsuColourPicker>().Single().Current.Value = Colour4.FromHex("#00ff00");
            // Two frames let the picker's value reach the config and the preview planet.
            game.Runner.StepFrames(2);

            var config = (YosoRulesetConfigManager)game.Game.RulesetConfigs.GetConfigFor(new YosoRuleset());
            Assert.Equal("#00ff00", config.Get<string>(YosoRulesetSetting.SecondaryPlanetColor));
            // The preview planet takes the picked green as its colour.
            Assert.Contains(section.ChildrenOfType<SettingsColorPlanet>(), p => (Color4)p.Colour == new Color4(0, 1f, 0, 1));

            // A new game on the same data folder reads the stored colour back.
            game.Dispose();
            // The first game is disposed before the second opens the same data folder, so the
            // colour can only come from what was stored.
            using var again = new HeadlessGame(game.DataPath);
            Assert.Equal("#00ff00", ((YosoRulesetConfigManager)again.Game.RulesetConfigs.GetConfigFor(new YosoRuleset())).Get<string>(YosoRulesetSetting.SecondaryPlanetColor));
        }

        [Fact]
        public void TextureSizeSliderKeepsToItsRange()
        {
            using var game = new HeadlessGame();
            var slider = SettingsCommand.OpenSection(game.Runner).ChildrenOfType<SettingsSlider<int>>().Single(s => s.LabelText == "Limit texture size");

            Assert.Equal(2048, slider.Current.Value);
            // Out-of-range values are clamped: 100 becomes the minimum 256, and 100000 becomes the
            // maximum 8192.
            slider.Current.Value = 100;
            Assert.Equal(256, slider.Current.Value);
            slider.Current.Value = 100000;
            Assert.Equal(8192, slider.Current.Value);
        }

        [Fact]
        public void RulesetHandsTheHostItsParts()
        {
            var ruleset = new YosoRuleset();

            Assert.Equal(YosoRuleset.ID, ruleset.RulesetInfo.OnlineID);
            Assert.IsType<YosoRulesetConfigManager>(ruleset.CreateConfig(null));
            Assert.IsType<YosoSettingsSubsection>(ruleset.CreateSettings());
            Assert.IsType<YosoReplayFrame>(ruleset.CreateConvertibleReplayFrame());
            Assert.IsType<YosoLegacyScoreSimulator>(ruleset.CreateLegacyScoreSimulator());
            Assert.Equal(new object[] { YosoAction.Hit, YosoAction.HitAdditional }, ruleset.GetDefaultKeyBindings().Select(b => b.Action));

            // The health processor scales a miss by its multiplier and every other result by the inverse.
            Assert.IsType<YosoHealthProcessor>(ruleset.CreateHealthProcessor(0));
            // Applies one result to a fresh processor at half health and returns the change.
            // Starting at 0.5 keeps both gains and losses away from the ends of the 0 to 1 health
            // range, where they would be cut off.
            double change(double multiplier, HitResult result)
            {
                var health = new YosoHealthProcessor { Multiplier = multiplier };
                health.Health.Value = 0.5;
                health.ApplyResult(new JudgementResult(new HitObject(), new Judgement()) { Type = result });
                return health.Health.Value - 0.5;
            }

            // A miss at multiplier 2 moves health twice as far as at 1, and a Perfect moves it
            // half as far.
            Assert.Equal(2 * change(1, HitResult.Miss), change(2, HitResult.Miss), 6);
            Assert.Equal(change(1, HitResult.Perfect) / 2, change(2, HitResult.Perfect), 6);
        }

        [Fact]
        public void DifficultyAttributesSurviveTheDatabase()
        {
            var attributes = new YosoDifficultyAttributes { StarRating = 4.5, MaxCombo = 321 };
            // Attribute ids become keys and values become doubles, the form FromDatabaseAttributes
            // reads back.
            var stored = attributes.ToDatabaseAttributes().ToDictionary(a => a.attributeId, a => System.Convert.ToDouble(a.value));

            var read = new YosoDifficultyAttributes();
            read.FromDatabaseAttributes(stored, null);

            Assert.Equal(4.5, read.StarRating);
            Assert.Equal(321, read.MaxCombo);
            // A missing id throws instead of leaving a default value.
            Assert.Throws<KeyNotFoundException>(() => new YosoDifficultyAttributes().FromDatabaseAttributes(new Dictionary<int, double>(), null));
        }
    }
}
