/*
 * Extension helpers for finding game components and converting blend modes. The lookups search
 * either the ruleset store or the live drawable tree, and each returns null when nothing matches.
 */
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Testing;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Overlays;
using osu.Game.Screens;

namespace osu.Game.Rulesets.Yoso.Extensions
{
    public static class YosoExtensions
    {
        public static YosoRuleset GetRuleset(this DependencyContainer dependencies)
        {
            // Creates an instance of every available ruleset until one is a YosoRuleset, and
            // returns null if there is none.
            return (YosoRuleset)dependencies.Get<RulesetStore>().AvailableRulesets.Select(info => info.CreateInstance()).FirstOrDefault(r => r is YosoRuleset);
        }

        public static OsuScreenStack GetScreenStack(this OsuGame game)
        {
            // Walks the game's drawable children and takes the first screen stack found, or null.
            return game.ChildrenOfType<OsuScreenStack>().FirstOrDefault();
        }

        public static SettingsOverlay GetSettingsOverlay(this OsuGame game)
        {
            // The same tree search as above, for the settings overlay.
            return game.ChildrenOfType<SettingsOverlay>().FirstOrDefault();
        }

        public static BlendingParameters ToLazerBlending(this AdofaiBlendMode blendMode)
        {
            // Screen and LinearDodge both map to the same additive blend. Difference uses reverse
            // subtraction for colour and additive alpha. Overlay, SoftLight and any other value
            // inherit the parent's blending.
            return blendMode switch
            {
                AdofaiBlendMode.Screen => new BlendingParameters { Source = BlendingType.SrcAlpha, Destination = BlendingType.One, RGBEquation = BlendingEquation.Add, SourceAlpha = BlendingType.One, DestinationAlpha = BlendingType.One, AlphaEquation = BlendingEquation.Add },
                AdofaiBlendMode.LinearDodge => new BlendingParameters { Source = BlendingType.SrcAlpha, Destination = BlendingType.One, RGBEquation = BlendingEquation.Add, SourceAlpha = BlendingType.One, DestinationAlpha = BlendingType.One, AlphaEquation = BlendingEquation.Add },
                AdofaiBlendMode.Difference => new BlendingParameters { Source = BlendingType.SrcAlpha, Destination = BlendingType.One, RGBEquation = BlendingEquation.ReverseSubtract, SourceAlpha = BlendingType.One, DestinationAlpha = BlendingType.One, AlphaEquation = BlendingEquation.Add },
                AdofaiBlendMode.Overlay or AdofaiBlendMode.SoftLight => BlendingParameters.Inherit,
                _ => BlendingParameters.Inherit
            };
        }
    }
}
