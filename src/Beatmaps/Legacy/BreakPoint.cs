/*
 * A break span given as integer start and end times.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class BreakPoint
{
    public int StartTime { get; set; }
    public int EndTime { get; set; }
}
