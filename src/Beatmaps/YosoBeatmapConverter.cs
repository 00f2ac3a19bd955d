using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using osu.Framework.Graphics;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Objects.Types;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps
{
    /// <summary>
    /// Turns the hit objects YosoConversionExtensions.CreateOsuFile writes into tiles, and lays them
    /// out along the path with the level's .helper file.
    /// </summary>
    public class YosoBeatmapConverter : BeatmapConverter<YosoHitObject>
    {
        private const float tile_distance = 60;

        /// <summary>
        /// The twirl digit and the hold distance (in tiles) of each hit object, by IndexInBeatmap.
        /// </summary>
        private readonly List<(bool Twirl, float Distance)> packed = new List<(bool, float)>();

        public YosoBeatmapConverter(IBeatmap beatmap, Ruleset ruleset)
            : base(beatmap, ruleset)
        {
        }

        public override bool CanConvert() => Beatmap.BeatmapInfo.Ruleset?.OnlineID == YosoRuleset.ID && Beatmap.HitObjects.All(h => h is IHasPosition);

        protected override Beatmap<YosoHitObject> CreateBeatmap() => new YosoBeatmap();

        protected override IEnumerable<YosoHitObject> ConvertHitObject(HitObject original, IBeatmap beatmap, CancellationToken cancellationToken)
        {
            var position = ((IHasPosition)original).Position;
            // x packs the kind (1 basic, 2 midspin), the twirl digit, the hold digit and the hold
            // distance in tenths of a tile, e.g. 10130; y is 2 for a playable tile and 1 otherwise.
            string x = ((int)position.X).ToString(CultureInfo.InvariantCulture);

            Tile tile = x[0] == '2' ? new MidspinTile() : new BasicTile();
            tile.StartTime = original.StartTime;
            tile.Playable = position.Y == 2;
            tile.Reverse = x[1] == '1';
            tile.Hold = x[2] == '1';
            tile.IndexInBeatmap = packed.Count;

            packed.Add((tile.Reverse, tile.Hold ? int.Parse(x[3..], CultureInfo.InvariantCulture) / 10f : 1));
            return new[] { tile };
        }

        protected override Beatmap<YosoHitObject> ConvertBeatmap(IBeatmap original, CancellationToken cancellationToken)
        {
            packed.Clear();

            var beatmap = (YosoBeatmap)base.ConvertBeatmap(original, cancellationToken);
            var helper = beatmap.Helper = readHelper(original.BeatmapInfo);
            var tiles = beatmap.HitObjects.Cast<Tile>().OrderBy(t => t.IndexInBeatmap).ToList();

            // Every move-tile transform as a batch for each tile it moves. Positions are in tiles
            // with y up, and rotations turn anticlockwise, as in the level.
            var batches = helper.TileTransforms.SelectMany((m, index) => Enumerable.Range(m.StartFloor, m.EndFloor - m.StartFloor + 1).Select(floor => (floor, batch: new TileTransformBatch
            {
                StartTime = m.StartTime,
                Duration = m.Duration,
                Easing = m.Easing,
                RotationOffset = -m.RotationOffset,
                XOffset = m.X * tile_distance,
                YOffset = -m.Y * tile_distance,
                Scale = m.GetScale(),
                Opacity = m.Opacity,
                LegacyIndex = index,
            }))).ToLookup(b => b.floor, b => b.batch);

            bool clockwise = true;
            float angleIn = 0;
            var next = Vector2.Zero;

            for (int i = 0; i < tiles.Count; i++)
            {
                var tile = tiles[i];
                var info = helper.TileInfos[i];
                double time = tile.StartTime;

                // As the level's converter does: a twirl turns this tile and the ones after it the
                // other way, and the tile leaves at its angle offset from where it was entered.
                if (packed[i].Twirl)
                    clockwise = !clockwise;

                float angleOut = (angleIn + (clockwise ? info.AngleOffset : -info.AngleOffset)).GetSafeAngle();

                tile.IsLegacy = true;
                tile.Clockwise = clockwise;
                tile.Angles.Value = (angleIn, angleOut);
                if (tile is BasicTile basic)
                    basic.AngleOffset = info.AngleOffset;

                // The angles point back along the path: the previous tile lies towards angleIn +
                // 180 and the next one towards angleOut + 180. A track offset (stored with x
                // negated and y down) is taken off its reference tile; unless it is for this tile
                // only, the tiles after it follow.
                var position = next;
                var offset = helper.TrackOffsets.FirstOrDefault(o => o.Floor == i && !o.EditorOnly);

                if (offset != null)
                {
                    position = (offset.RelativeFrom < i ? tiles[offset.RelativeFrom].Position : next) - offset.Offset;
                    if (!offset.JustThisTile) next = position;
                }

                tile.Position = position;
                next = next.Rotate(packed[i].Distance * tile_distance, angleOut + 180);
                angleIn = (angleOut + 180).GetSafeAngle();

                tile.IsLast.Value = i == tiles.Count - 1;
                tile.HoldEnd = i > 0 && tiles[i - 1].Hold;
                tile.HoldLoops = info.HoldInfo.Loops;
                tile.UseOutlines = helper.FloorIconOutlines;
                tile.PlanetRotationEasing = helper.PlanetRotations.LastOrDefault(r => r.Floor <= i)?.Easing ?? Easing.None;

                double previousBeat = i > 0 ? helper.TileInfos[i - 1].BeatLength : info.BeatLength;
                tile.SpeedChangeState.Value = info.BeatLength < previousBeat ? SpeedState.Fast : info.BeatLength > previousBeat ? SpeedState.Slow : SpeedState.None;

                var colour = helper.PathColour.LastOrDefault(c => c.StartTile <= i && i <= c.EndTile);
                if (colour != null)
                    tile.ColorTransforms = new AdofaiTransformList<TileColourInfo>(colour.TileColourInfo with { OffsetFromStart = i - colour.StartTile });

                foreach (var r in helper.RecolourTransforms.Where(c => c.StartTile <= i && i <= c.EndTile).OrderBy(c => c.TileColourInfo.StartTime))
                    tile.ColorTransforms.Add(r.TileColourInfo with { OffsetFromStart = i - r.StartTile }, r.TileColourInfo.StartTime);

                tile.AddTransforms(batches[i].OrderBy(b => b, new TileTransformBatchComparer()));

                // Without an appear animation the whole track shows from 10 s before the first
                // tile; without a disappear animation a tile stays until 5 s after the last one.
                var animation = info.Animation ?? new TrackAnimation();
                tile.InAnimation = animation.AppearAnimation;
                tile.OutAnimation = animation.DisappearAnimation;
                tile.TimePreempt = animation.AppearAnimation == TrackAppearAnimation.None ? time - tiles[0].StartTime + 10000 : time - animation.AppearStartTime;
                tile.InAnimationDuration = animation.AppearAnimation == TrackAppearAnimation.None ? 0 : animation.AppearDuration;
                tile.DelayBeforeOutAnimation = animation.DisappearAnimation == TrackDisappearAnimation.None
                    ? tiles[^1].StartTime + 5000 - time
                    : animation.DisappearStartTime - time;
            }

            return beatmap;
        }

        /// <summary>
        /// The helper is named after the level, which is the beatmap's difficulty name.
        /// </summary>
        private static AdofaiHelperJson readHelper(BeatmapInfo beatmapInfo)
        {
            using var stream = new WorkingBeatmap(beatmapInfo).GetStream(beatmapInfo.DifficultyName + ".helper")
                               ?? throw new FileNotFoundException($"The level's helper file \"{beatmapInfo.DifficultyName}.helper\" is not in the beatmap's set.");
            using var reader = new StreamReader(stream);

            return JsonConvert.DeserializeObject<AdofaiHelperJson>(reader.ReadToEnd());
        }
    }
}
