using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.UI;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osu.Game.Rulesets.Yoso.Storyboard;
using osu.Game.Rulesets.Yoso.UI.Settings.Preview;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI
{
    /// <summary>
    /// The tiles and hold paths lie on the AdofaiPlayfield's path, and two planets travel it: at each
    /// tile's time the planet that reached it rests there, while the other one turns around it from
    /// the tile before towards the next one, which it lands on at that tile's time.
    /// </summary>
    public partial class YosoPlayfield : Playfield
    {
        public readonly AdofaiPlayfield AdofaiPlayfield;

        private readonly List<Tile> tiles;
        private readonly AdofaiHelperJson helper;

        private readonly Planet bluePlanet;
        private readonly Planet redPlanet;
        private readonly TrailSprite blueTrail;
        private readonly TrailSprite redTrail;

        public YosoPlayfield(YosoBeatmap beatmap)
        {
            tiles = beatmap.HitObjects.OfType<Tile>().ToList();
            helper = beatmap.Helper;

            InternalChild = AdofaiPlayfield = new AdofaiPlayfield(true, helper.Effects.GetFiltersToCompile());

            // Hold paths lie under the tiles; the trails and planets above them.
            for (int i = 0; i + 1 < tiles.Count; i++)
            {
                if (tiles[i].Hold)
                    AdofaiPlayfield.Add(new SpriteDrawableHoldPath(tiles[i], tiles[i + 1]));
            }

            AdofaiPlayfield.Add(HitObjectContainer);
            AdofaiPlayfield.Add(blueTrail = new TrailSprite(YosoRulesetSetting.SecondaryPlanetColor));
            AdofaiPlayfield.Add(redTrail = new TrailSprite(YosoRulesetSetting.MainPlanetColor));

            // Before the first tile the blue planet rests on it and the red one waits where the
            // path would come from.
            AdofaiPlayfield.Add(bluePlanet = new SettingsColorPlanet(YosoRulesetSetting.SecondaryPlanetColor) { Expansion = 0, OrbitScale = 1 });
            AdofaiPlayfield.Add(redPlanet = new SettingsColorPlanet(YosoRulesetSetting.MainPlanetColor) { Expansion = 1, OrbitScale = 0, Rotation = 270 });

            AdofaiPlayfield.GetBluePlanetPosition = () => positionOf(bluePlanet);
            AdofaiPlayfield.GetRedPlanetPosition = () => positionOf(redPlanet);

            if (tiles.Count > 0)
                AdofaiPlayfield.UpdateCountdown(tiles[0].StartTime, beatmap.ControlPointInfo.TimingPointAt(tiles[0].StartTime).BeatLength);
        }

        /// <summary>
        /// The storyboard and the camera come from the level's helper; its images from the beatmap
        /// set's files, no larger than the texture size setting.
        /// </summary>
        [BackgroundDependencyLoader]
        private void load(IBindable<WorkingBeatmap> workingBeatmap, YosoRulesetConfigManager config)
        {
            AdofaiPlayfield.LoadStoryboard(helper, tiles.Select(t => (t.StartTime, t.Position)).ToList(), workingBeatmap.Value, config.Get<int>(YosoRulesetSetting.MaxTextureSize));
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            for (int i = 0; i < tiles.Count; i++)
            {
                var tile = tiles[i];
                var next = i + 1 < tiles.Count ? tiles[i + 1] : null;
                double duration = next == null ? 0 : next.StartTime - tile.StartTime;

                // The blue planet reaches the even tiles and the red one the odd ones.
                var resting = i % 2 == 0 ? bluePlanet : redPlanet;
                var turning = i % 2 == 0 ? redPlanet : bluePlanet;

                // The turning planet starts on the tile before (angle in + 180) and sweeps the
                // angle offset and a full turn per hold loop. A planet's rotation 0 points up,
                // where an angle 0 points right.
                float from = tile.Angles.Value.Item1 + 180 + 90;
                float sweep = next == null ? 0 : ((tile as BasicTile)?.AngleOffset ?? 0) + tile.HoldLoops * 360;

                // Through a hold both slide along it, so that the turning one lands on the next
                // tile from one tile distance away.
                var end = tile.Hold && next != null ? next.Position - Vector2.Zero.Rotate(Planet.TILE_DISTANCE, tile.Angles.Value.Item2 + 180) : tile.Position;

                using (resting.BeginAbsoluteSequence(tile.StartTime))
                {
                    resting.MoveTo(tile.Position).Then().MoveTo(end, duration, tile.PlanetRotationEasing);
                    resting.ExpandTo(0);
                    resting.ScaleOrbitTo(1, 200, Easing.Out);
                }

                using (turning.BeginAbsoluteSequence(tile.StartTime))
                {
                    turning.MoveTo(tile.Position).Then().MoveTo(end, duration, tile.PlanetRotationEasing);
                    turning.ExpandTo(1);
                    turning.ScaleOrbitTo(0, 200, Easing.Out);
                    turning.RotateTo(from).Then().RotateTo(from + (tile.Clockwise ? sweep : -sweep), duration, tile.PlanetRotationEasing);
                }
            }
        }

        protected override void UpdateAfterChildren()
        {
            base.UpdateAfterChildren();

            blueTrail.AddParts(positionOf(bluePlanet));
            redTrail.AddParts(positionOf(redPlanet));
        }

        /// <summary>
        /// Where the planet's body is on the path.
        /// </summary>
        private static Vector2 positionOf(Planet planet) => planet.Position.Rotate(planet.AbsoluteExpansion, planet.Rotation - 90);
    }
}
