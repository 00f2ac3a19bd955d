/*
 * Orders level actions for sorting. When either action is repeated or the two sit on different
 * floors, they are ordered by start time. Otherwise they are ordered by angle offset, and Index
 * breaks any tie.
 */
using System;
using System.Collections.Generic;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class AdofaiActionComparer : Comparer<AdofaiAction>
{
    public override int Compare(AdofaiAction x, AdofaiAction y)
    {
        if (x.Repeated || y.Repeated || x.Floor != y.Floor)
        {
            // Start times within 1 of each other, such as 100 and 101, count as simultaneous, so
            // Index decides the order.
            if (Math.Abs(x.StartTime - y.StartTime) <= 1)
            {
                if (x.Index < y.Index)
                    return -1;
                return 1;
            }

            if (x.StartTime < y.StartTime)
                return -1;
            return 1;
        }

        if (x.AngleOffset < y.AngleOffset)
            return -1;
        if (x.AngleOffset > y.AngleOffset)
            return 1;
        if (x.Index < y.Index)
            return -1;
        return 1;
    }
}
