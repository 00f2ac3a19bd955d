/*
 * A value type describing one timed tile transform, with nullable offset, rotation, scale, opacity
 * and index fields, and a comparer that orders these batches by start time and then by legacy
 * index.
 */
using System;
using System.Collections.Generic;
using osu.Framework.Graphics;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Objects;

public struct TileTransformBatch
{
    public int StartTime { get; set; }

    public int Duration
    {
        // A negative stored duration reads as zero, so setting -50 gives 0.
        readonly get => Math.Max(0, duration);
        set => duration = value;
    }

    public float? RotationOffset { get; set; }
    
    public Easing Easing { get; set; }
    
    public float? XOffset { get; set; }
    public float? YOffset { get; set; }

    public Vector2? Scale { get; set; }
    
    public float? Opacity { get; set; }
    
    public int? LegacyIndex { get; set; }

    private int duration;
}

public class TileTransformBatchComparer : Comparer<TileTransformBatch>
{
    public override int Compare(TileTransformBatch x, TileTransformBatch y)
    {
        if (x.StartTime < y.StartTime)
            return -1;

        if (x.StartTime > y.StartTime)
            return 1;

        // Legacy index breaks ties only when both batches have one; otherwise batches with equal
        // start times compare as equal.
        if (x.LegacyIndex.HasValue && y.LegacyIndex.HasValue)
        {
            if (x.LegacyIndex < y.LegacyIndex)
                return -1;

            if (x.LegacyIndex > y.LegacyIndex)
                return 1;
        }

        return 0;
    }
}
