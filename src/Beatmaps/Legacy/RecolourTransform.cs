/*
 * Assigns one colour setup to the tiles from StartTile to EndTile.
 */
using osu.Game.Rulesets.Yoso.Objects;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class RecolourTransform
    {
        public int StartTile { get; set; }

        public int EndTile { get; set; }

        public TileColourInfo TileColourInfo { get; set; }
    }
}
