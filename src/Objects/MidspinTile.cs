/*
 * Tile subtype that adds no members of its own.
 */
namespace osu.Game.Rulesets.Yoso.Objects;

public class MidspinTile : Tile
{
}
