/*
 * Points a tile range refers to: start, end, or this tile.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum TileRelativity
    {
        Start,
        End,
        ThisTile
    }
}
