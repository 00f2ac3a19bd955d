// Stand-in for the osu! game: turns a decoded beatmap's plain hit objects into a ruleset's hit objects.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Objects;

namespace osu.Game.Beatmaps
{
    public interface IBeatmapConverter
    {
        IBeatmap Beatmap { get; }

        bool CanConvert();

        IBeatmap Convert(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Objects that already are <typeparamref name="T"/> pass through; each other one goes to
    /// <see cref="ConvertHitObject"/>. The result keeps the original's info, difficulty and timing and is
    /// ordered by start time (ties keep their order).
    /// </summary>
    public abstract class BeatmapConverter<T> : IBeatmapConverter
        where T : HitObject
    {
        public IBeatmap Beatmap { get; }

        protected Ruleset Ruleset { get; }

        protected BeatmapConverter(IBeatmap beatmap, Ruleset ruleset)
        {
            Beatmap = beatmap;
            Ruleset = ruleset;
        }

        public abstract bool CanConvert();

        public IBeatmap Convert(CancellationToken cancellationToken = default) => ConvertBeatmap(Beatmap, cancellationToken);

        protected virtual Beatmap<T> ConvertBeatmap(IBeatmap original, CancellationToken cancellationToken)
        {
            var beatmap = CreateBeatmap();
            beatmap.BeatmapInfo = original.BeatmapInfo;
            beatmap.Difficulty = original.Difficulty;
            beatmap.ControlPointInfo = original.ControlPointInfo;

            var converted = new List<T>();

            foreach (var obj in original.HitObjects)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (obj is T already)
                    converted.Add(already);
                else
                    converted.AddRange(ConvertHitObject(obj, original, cancellationToken) ?? Enumerable.Empty<T>());
            }

            beatmap.HitObjects = converted.OrderBy(h => h.StartTime).ToList();
            return beatmap;
        }

        protected virtual Beatmap<T> CreateBeatmap() => new Beatmap<T>();

        protected abstract IEnumerable<T> ConvertHitObject(HitObject original, IBeatmap beatmap, CancellationToken cancellationToken);
    }
}
