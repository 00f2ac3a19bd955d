/*
 * A midspin tile: it adds nothing beyond the base tile data.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class LegacyMidspinTile : LegacyTile
{
}
