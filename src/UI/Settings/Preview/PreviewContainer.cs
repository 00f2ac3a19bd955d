/*
 * Lays out a small animated preview. A masked strip holds the scrolling tile path, with the tiles'
 * hit glows drawn above it. An unmasked layer above that holds the orbits, the two colour trails
 * and the walker. The path and the walker share step_duration, and LoadComplete starts both at the
 * same moment. Each frame, Update feeds the trails the current planet positions so they follow the
 * walker.
 */
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Transforms;
using osu.Game.Rulesets.Yoso.Configuration;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI.Settings.Preview
{
    public partial class PreviewContainer : YosoDependenciesContainer
    {
        /// <summary>
        /// Shared by the path's scroll speed and the walker's step, so both advance one tile
        /// distance in the same time.
        /// </summary>
        private const float step_duration = 750;
        private const float width = 360;
        private readonly PreviewWalker walker;
        private readonly TrailSprite mainTrail;
        private readonly TrailSprite secondaryTrail;
        private readonly Container hitGlowProxies;
        private readonly PreviewPath path;

        public PreviewContainer()
        {
            Size = new Vector2(width, 150);

            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;

            // Orbit proxies come before the trails and the walker in the child list, so the orbits
            // draw beneath them and outside the mask.
            Container orbitProxies;

            Children = new Drawable[]
            {
                new Container
                {
                    RelativeSizeAxes = Axes.Both,

                    Masking = true,

                    Children = new Drawable[]
                    {
                        path = new PreviewPath(width, step_duration),

                        hitGlowProxies = new Container
                        {
                            RelativeSizeAxes = Axes.Both
                        }
                    }
                },

                orbitProxies = new Container
                {
                    RelativeSizeAxes = Axes.Both
                },

                mainTrail = new(YosoRulesetSetting.MainPlanetColor),
                secondaryTrail = new(YosoRulesetSetting.SecondaryPlanetColor),
                walker = new PreviewWalker(step_duration)
            };

            orbitProxies.AddRange(new Drawable[]
            {
                walker.MainOrbit.CreateProxy(),
                walker.SecondaryOrbit.CreateProxy()
            });

            // Proxying each tile's glow into this later container draws every glow above all tiles
            // while keeping it inside the masked area.
            hitGlowProxies.AddRange(path.Tiles.Select(t => t.HitGlow.CreateProxy()));
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            path.SetStartTime();
            // Each loop cycle snaps the walker back to x 0 and slides it one tile distance left
            // over one step.
            walker.MoveToX(0)
                  .Then()
                  .MoveToX(-Planet.TILE_DISTANCE, step_duration)
                  .Loop();
        }

        protected override void Update()
        {
            base.Update();
            // Planet positions are relative to the walker, so adding the walker's position gives
            // the point in this container's space.
            mainTrail.AddParts(walker.MainPlanetPosition + walker.Position);
            secondaryTrail.AddParts(walker.SecondaryPlanetPosition + walker.Position);
        }
    }
}
