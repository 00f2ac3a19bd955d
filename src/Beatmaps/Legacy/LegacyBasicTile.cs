/*
 * A regular tile that also carries an angle offset.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class LegacyBasicTile : LegacyTile
{
    public float AngleOffset { get; set; }
}
