/*
 * Accumulates timed post-processing effects from a level. There is one list each for
 * hall-of-mirrors toggles, tiling, scrolling and bloom, plus per-filter timelines. Each Add method
 * only appends, so entries stay in call order and nothing is sorted or merged. Filters are grouped
 * so that each filter value has exactly one FilterDataSet.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class EffectsDataSet
{
    public readonly List<SwitchingTimingPoint> HOMTimingPoints = new();
    public readonly List<TilingTimingPoint> TilingTimingPoints = new();
    public readonly List<ScrollTimingPoint> ScrollTimingPoints = new();
    public readonly List<BloomTimingPoint> BloomTimingPoints = new();
    public readonly List<FilterDataSet> Filters = new();

    public void AddFilter(int startTime, bool enabled, int duration, Easing easing, int intensity, AdofaiFilter filter,
        bool disableOthers)
    {
        // Adds a zero-duration "off" point at the same time to each filter already present. A
        // filter first added later is not affected. For example, with Sepia present, calling this
        // for Grayscale at 1000 turns Sepia off at 1000.
        if (disableOthers)
            foreach (var f in Filters)
            {
                if (f.Filter == filter) continue;

                f.TimingPoints.Add(new PostProcessingTimingPoint
                {
                    StartTime = startTime,
                    Enabled = false, Duration = 0
                });
            }

        var t = new PostProcessingTimingPoint
        {
            StartTime = startTime, Enabled = enabled, Duration = duration,
            Easing = easing, Intensity = intensity
        };

        // The first call for a filter creates its set holding this point; later calls append to
        // that set.
        var existing = Filters.FirstOrDefault(f => f.Filter == filter);

        if (existing == null)
        {
            Filters.Add(new FilterDataSet
            {
                Filter = filter,
                TimingPoints = new List<PostProcessingTimingPoint> { t }
            });
        }
        else
        {
            existing.TimingPoints.Add(t);
        }
    }

    public void AddBloom(int startTime, bool enabled, int duration, Easing easing, int intensity, float threshold,
        Color4 colour)
    {
        // Only the colour's R, G and B are kept; alpha is dropped.
        BloomTimingPoints.Add(new BloomTimingPoint
        {
            StartTime = startTime, Enabled = enabled, Duration = duration,
            Easing = easing, Intensity = intensity,
            Threshold = threshold,
            R = colour.R, G = colour.G, B = colour.B
        });
    }

    public void AddScroll(int startTime, float x, float y, float startX, float startY)
    {
        ScrollTimingPoints.Add(new ScrollTimingPoint
        {
            StartTime = startTime, X = x, Y = y, StartX = startX, StartY = startY
        });
    }

    public void AddTiling(int startTime, Vector2 tiling)
    {
        TilingTimingPoints.Add(new TilingTimingPoint { StartTime = startTime, X = tiling.X, Y = tiling.Y });
    }

    public void AddHOM(int startTime, bool enabled)
    {
        HOMTimingPoints.Add(new SwitchingTimingPoint { StartTime = startTime, Enabled = enabled });
    }
}

/// <summary>
/// One filter together with its timing points, in the order they were added.
/// </summary>
public class FilterDataSet
{
    public AdofaiFilter Filter { get; set; }
    public List<PostProcessingTimingPoint> TimingPoints { get; set; } = new();
}
