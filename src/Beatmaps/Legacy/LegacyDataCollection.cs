/*
 * Bundles a converted level's tiles, timing points and breaks with its helper data, all
 * initialised empty.
 */
using System.Collections.Generic;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class LegacyDataCollection
{
    public List<LegacyTile> Tiles { get; set; } = [];
    public List<TimingPoint> TimingPoints { get; set; } = [];
    public List<BreakPoint> BreakPoints { get; set; } = [];
    public AdofaiHelperJson Helper { get; set; } = new();
}
