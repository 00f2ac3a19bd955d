/*
 * Animates two planets in looping transforms so that each takes a turn at the centre, as the
 * pivot, while the other swings around it. Every loop spans two steps of stepDuration, and the two
 * planets' loops run opposite each other. The public position and orbit properties let the owning
 * preview read where each planet is and reach its orbit drawable.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI.Settings.Preview
{
    public partial class PreviewWalker : Container
    {
        private readonly SettingsColorPlanet main;
        private readonly SettingsColorPlanet secondary;

        private readonly float stepDuration;

        /// <summary>
        /// Each planet's rotation is shifted by -90 degrees before it is passed with the absolute
        /// expansion to Rotate.
        /// </summary>
        public Vector2 MainPlanetPosition => Vector2.Zero.Rotate(main.AbsoluteExpansion, main.Rotation - 90);
        public Vector2 SecondaryPlanetPosition => Vector2.Zero.Rotate(secondary.AbsoluteExpansion, secondary.Rotation - 90);

        public Drawable MainOrbit => main.Orbit;
        public Drawable SecondaryOrbit => secondary.Orbit;

        public PreviewWalker(float stepDuration)
        {
            this.stepDuration = stepDuration;

            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;

            Size = new Vector2(150);

            // Main is added last, so at equal depth it draws above secondary.
            Children = new Drawable[]
            {
                secondary = new SettingsColorPlanet(YosoRulesetSetting.SecondaryPlanetColor)
                {
                    Rotation = -90,
                    Expansion = 0,
                    OrbitScale = 1
                },
                main = new SettingsColorPlanet(YosoRulesetSetting.MainPlanetColor)
                {
                    Rotation = -90,
                    Expansion = 1,
                    OrbitScale = 0
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // Main stays expanded for the first step, collapses to the centre for the second, then
            // expands again.
            main.Delay(stepDuration)
                .ExpandTo(0)
                .Delay(stepDuration)
                .ExpandTo(1)
                .Loop();

            // Swings from -90 to 90 over the first step, snaps back to -90, then holds through the
            // second step while at the centre.
            main.RotateTo(90, stepDuration)
                .Then().RotateTo(-90)
                .Delay(stepDuration)
                .Loop();

            // Main's orbit stays hidden in the first step and grows to full over 200 ms once main
            // becomes the pivot.
            main.ScaleOrbitTo(0, 200, Easing.Out)
                .Delay(stepDuration)
                .ScaleOrbitTo(1, 200, Easing.Out)
                .Delay(stepDuration)
                .Loop();

            // Mirror of main: at the centre for the first step and expanded for the second.
            secondary.Delay(stepDuration)
                .ExpandTo(1)
                .Delay(stepDuration)
                .ExpandTo(0)
                .Loop();

            // Holds during the first step, snaps to -90, then swings to 90 over the second step.
            secondary.Delay(stepDuration)
                .RotateTo(-90)
                .Then().RotateTo(90, stepDuration)
                .Loop();

            secondary.ScaleOrbitTo(1, 200, Easing.Out)
                .Delay(stepDuration)
                .ScaleOrbitTo(0, 200, Easing.Out)
                .Delay(stepDuration)
                .Loop();
        }
    }
}
