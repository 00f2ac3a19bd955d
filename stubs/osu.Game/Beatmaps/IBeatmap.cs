// Stand-in for the osu! game: the beatmap interfaces and the plain beatmap that holds hit objects and timing.
using System.Collections.Generic;
using osu.Game.Beatmaps.ControlPoints;
using osu.Game.Rulesets.Objects;

namespace osu.Game.Beatmaps
{
    public interface IBeatmap
    {
        BeatmapInfo BeatmapInfo { get; set; }

        BeatmapMetadata Metadata { get; }

        BeatmapDifficulty Difficulty { get; set; }

        ControlPointInfo ControlPointInfo { get; set; }

        IReadOnlyList<HitObject> HitObjects { get; }
    }

    public interface IBeatmap<out T> : IBeatmap
        where T : HitObject
    {
        new IReadOnlyList<T> HitObjects { get; }
    }

    public class Beatmap<T> : IBeatmap<T>
        where T : HitObject
    {
        public BeatmapInfo BeatmapInfo { get; set; } = new BeatmapInfo();

        public BeatmapMetadata Metadata => BeatmapInfo.Metadata;

        public BeatmapDifficulty Difficulty { get; set; } = new BeatmapDifficulty();

        public ControlPointInfo ControlPointInfo { get; set; } = new ControlPointInfo();

        public List<T> HitObjects { get; set; } = new List<T>();

        IReadOnlyList<T> IBeatmap<T>.HitObjects => HitObjects;

        IReadOnlyList<HitObject> IBeatmap.HitObjects => HitObjects;

        public override string ToString() => BeatmapInfo?.ToString() ?? base.ToString();
    }

    public class Beatmap : Beatmap<HitObject>
    {
    }

    /// <summary>The [Difficulty] values of a .osu file.</summary>
    public class BeatmapDifficulty
    {
        public float DrainRate { get; set; } = 5;
        public float CircleSize { get; set; } = 5;
        public float OverallDifficulty { get; set; } = 5;
        public float ApproachRate { get; set; } = 5;
        public double SliderMultiplier { get; set; } = 1.4;
        public double SliderTickRate { get; set; } = 1;
    }

    public interface IWorkingBeatmap
    {
        BeatmapInfo BeatmapInfo { get; }

        IBeatmap Beatmap { get; }
    }

    public interface IBeatmapOnlineInfo
    {
    }

    public class LegacyBeatmapConversionDifficultyInfo
    {
    }

    public class BeatmapInvalidForRulesetException : System.ArgumentException
    {
        public BeatmapInvalidForRulesetException(string message)
            : base(message)
        {
        }
    }
}

namespace osu.Game.Beatmaps.ControlPoints
{
    public class TimingControlPoint
    {
        public double Time { get; set; }

        /// <summary>Milliseconds per beat.</summary>
        public double BeatLength { get; set; } = 1000;

        public int TimeSignature { get; set; } = 4;

        /// <summary>
        /// This stub stores any BeatLength as given, so a zero gives an infinite BPM here, whereas
        /// osu! clamps the beat length to between 6 and 60000 ms.
        /// </summary>
        public double BPM => 60000 / BeatLength;

        public override string ToString() => $"{Time}: {BPM:0.##} BPM";
    }

    public class ControlPointInfo
    {
        private readonly List<TimingControlPoint> timingPoints = new List<TimingControlPoint>();

        /// <summary>Sorted by time.</summary>
        public IReadOnlyList<TimingControlPoint> TimingPoints => timingPoints;

        public void Add(TimingControlPoint point)
        {
            int index = timingPoints.Count;
            while (index > 0 && timingPoints[index - 1].Time > point.Time) index--;
            timingPoints.Insert(index, point);
        }

        /// <summary>The last timing point at or before <paramref name="time"/>; the first one before it starts; a 60 BPM default when there is none.</summary>
        public TimingControlPoint TimingPointAt(double time)
        {
            if (timingPoints.Count == 0) return new TimingControlPoint();

            TimingControlPoint result = timingPoints[0];
            foreach (var p in timingPoints)
            {
                if (p.Time > time) break;
                result = p;
            }

            return result;
        }
    }
}
