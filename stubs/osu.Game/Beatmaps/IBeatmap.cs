// Stand-in for the osu! game: the beatmap interfaces the ruleset's host-facing parts take.
namespace osu.Game.Beatmaps
{
    public interface IBeatmap
    {
    }

    public interface IWorkingBeatmap
    {
    }

    public interface IBeatmapOnlineInfo
    {
    }

    public class LegacyBeatmapConversionDifficultyInfo
    {
    }
}
