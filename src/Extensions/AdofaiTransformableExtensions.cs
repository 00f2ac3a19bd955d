/*
 * Starts framework transforms on named members of planets, the playfield and the post-processing
 * container, and keeps a small keyframe list that gives eased values over time. Each shortcut
 * passes a member name to TransformTo; some names are built from a filter's name. Each sequence
 * overload appends the same call, so it runs after the sequence's earlier transforms.
 * AdofaiTransformList holds a start entry followed by added entries. ValueAt finds the active
 * entry through TransformIndexAt and eases from the previous entry's value to that entry's value,
 * and both lookups cache their last result so that repeated queries in one span skip the scan.
 */
#nullable disable

using System.Collections.Generic;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osu.Game.Rulesets.Yoso.Storyboard;
using osu.Game.Rulesets.Yoso.UI;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Extensions
{
    public static class AdofaiTransformableExtensions
    {
        public static TransformSequence<T> ExpandTo<T>(this T planet, float value)
            where T : Planet
        {
            return planet.TransformTo(nameof(planet.Expansion), value);
        }

        /// <summary>
        /// Append defers the call until the sequence's earlier transforms are placed, so the
        /// expansion starts where the chain currently ends.
        /// </summary>
        public static TransformSequence<T> ExpandTo<T>(this TransformSequence<T> t, float value)
            where T : Planet
        {
            return t.Append(o => o.ExpandTo(value));
        }

        public static TransformSequence<T> ScaleOrbitTo<T>(this T planet, float value, double duration = 0, Easing easing = Easing.None)
            where T : Planet
        {
            return planet.TransformTo(nameof(planet.OrbitScale), value, duration, easing);
        }

        public static TransformSequence<T> ScaleOrbitTo<T>(this TransformSequence<T> t, float value, double duration = 0, Easing easing = Easing.None)
            where T : Planet
        {
            return t.Append(o => o.ScaleOrbitTo(value, duration, easing));
        }

        public static TransformSequence<AdofaiPlayfield> ShakeCamera(this AdofaiPlayfield container, ScreenShake shake)
        {
            return container.TransformTo(nameof(container.Shake), shake);
        }

        public static TransformSequence<PostProcessingContainer> EnableHOM(this PostProcessingContainer container, bool enable)
        {
            return container.TransformTo(nameof(container.HallOfMirrors), enable);
        }

        public static TransformSequence<PostProcessingContainer> EnableFilter(this PostProcessingContainer container, AdofaiFilter filter, bool enable)
        {
            // The filter's enum name is the target member name, so each filter value's name has to
            // match a member of the container.
            return container.TransformTo($"{filter}", enable);
        }

        public static TransformSequence<PostProcessingContainer> ChangeFilterTo(this PostProcessingContainer container, AdofaiFilter filter, float value, double duration = 0, Easing easing = Easing.None)
        {
            // Targets the member named after the filter with Intensity appended, so a filter named
            // Blur would target BlurIntensity.
            return container.TransformTo($"{filter}Intensity", value, duration, easing);
        }

        public static TransformSequence<PostProcessingContainer> ChangeBloomTo(this PostProcessingContainer container, BloomTimingPoint bloom, double duration = 0, Easing easing = Easing.None)
        {
            return container.TransformTo(nameof(container.BloomValue), bloom, duration, easing);
        }

        public static TransformSequence<PostProcessingContainer> ChangeTilingTo(this PostProcessingContainer container, Vector2 tiling)
        {
            return container.TransformTo(nameof(container.Tiling), tiling);
        }

        public static TransformSequence<PostProcessingContainer> ChangeScrollTo(this PostProcessingContainer container, ScrollTimingPoint scroll)
        {
            return container.TransformTo(nameof(container.Scroll), scroll);
        }

        public static TransformSequence<AdofaiPlayfield> ChangeBackgroundTo(this AdofaiPlayfield playfield, AdofaiBackground background)
        {
            return playfield.TransformTo(nameof(playfield.Background), background);
        }
    }

    /// <summary>
    /// Keyframe list: for example, with start value 0 and Add(10, 1000, 500), ValueAt(500) is 0,
    /// ValueAt(1250) is 5 with Easing.None, and ValueAt(2000) holds at 10.
    /// </summary>
    public class AdofaiTransformList<T>
        where T : struct
    {
        public List<AdofaiTransform<T>> Values { get; private set; } = new List<AdofaiTransform<T>>();
        public int Count { get; private set; }

        /// <summary>
        /// Returned for any time before the first added entry; it is also the value of entry 0.
        /// </summary>
        private readonly T startValue;
        /// <summary>
        /// The value, time and easing caches describe the entry at transformIndexCache, so ValueAt
        /// reads Values again only when the active entry changes.
        /// </summary>
        private T lastValueCache;
        private T valueCache;

        private double transformStartTimeCache;
        private double transformEndTimeCache;
        private Easing easingCache;

        /// <summary>
        /// -1 matches no index, so the first lookup of a non-zero index fills the entry cache.
        /// </summary>
        private int transformIndexCache = -1;
        /// <summary>
        /// The span [startTimeCache, endTimeCache) belongs to indexCache; with both bounds at
        /// positive infinity the span is empty and matches no time.
        /// </summary>
        private double startTimeCache = double.PositiveInfinity;
        private double endTimeCache = double.PositiveInfinity;
        private int indexCache = -1;

        public AdofaiTransformList(T startValue)
        {
            this.startValue = startValue;
            Values.Add(new AdofaiTransform<T>(startValue));
            Count = 1;
        }

        public void Add(T value, double startTime, double duration = 0, Easing easing = Easing.None)
        {
            Values.Add(new AdofaiTransform<T>(startTime, duration, easing, value));
            Count++;
            // The cached span may end at the new entry now, so the next lookup scans again.
            startTimeCache = double.PositiveInfinity;
        }

        public T ValueAt(double time)
        {
            int index = TransformIndexAt(time);

            // Index 0 is the start entry, which has no earlier value to ease from.
            if (index == 0)
                return startValue;

            if (index != transformIndexCache)
            {
                var t = Values[index];

                valueCache = t.Value;
                // The previous entry's value is where the ease begins, so each entry eases from
                // whatever came before it.
                lastValueCache = Values[index - 1].Value;

                transformStartTimeCache = t.StartTime;
                transformEndTimeCache = t.StartTime + t.Duration;

                easingCache = t.Easing;
                transformIndexCache = index;
            }

            // With a zero duration the end time equals the start time, so the held value is
            // returned and interpolation is never asked to ease over an empty span.
            return time >= transformEndTimeCache ? valueCache : Interpolation.ValueAt(time, lastValueCache, valueCache, transformStartTimeCache, transformEndTimeCache, easingCache);
        }

        public int TransformIndexAt(double time)
        {
            // Only the start entry exists, so every time maps to it.
            if (Count == 1)
                return 0;

            if (time >= startTimeCache && time < endTimeCache)
                return indexCache;

            // Scanning from the end returns the highest index whose start is at or before the
            // time, which assumes entries were added in ascending start-time order.
            for (int i = Count - 1; i >= 0; i--)
            {
                var t = Values[i];
                var startTime = t.StartTime;

                if (startTime <= time)
                {
                    indexCache = i;
                    startTimeCache = startTime;
                    // The last entry's span has no following start, so it runs to infinity.
                    endTimeCache = i == Count - 1 ? double.PositiveInfinity : Values[i + 1].StartTime;
                    return i;
                }
            }

            // Entry 0 starts at negative infinity, so this is reached only when no comparison
            // holds, as with a NaN time.
            return 0;
        }
    }

    public struct AdofaiTransform<T>
        where T : struct
    {
        public double StartTime { get; private set; }
        public double Duration { get; private set; }
        public Easing Easing { get; private set; }
        public T Value { get; private set; }

        /// <summary>
        /// A start time of negative infinity places this entry before any time that can be queried.
        /// </summary>
        public AdofaiTransform(T value)
            : this(double.NegativeInfinity, 0, Easing.None, value)
        {
            Value = value;
        }

        public AdofaiTransform(double startTime, double duration, Easing easing, T value)
        {
            StartTime = startTime;
            Duration = duration;
            Easing = easing;
            Value = value;
        }
    }
}
