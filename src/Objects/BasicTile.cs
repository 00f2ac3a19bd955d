/*
 * Tile subtype carrying an angle offset, which defaults to 180, and a spacing value.
 */
using osu.Framework.Bindables;

namespace osu.Game.Rulesets.Yoso.Objects;

public class BasicTile : Tile
{
    public readonly Bindable<float> AngleOffsetBindable = new Bindable<float>(180);
    /// <summary>
    /// Reads and writes go through the bindable, so anything bound to it sees each change.
    /// </summary>
    public float AngleOffset
    {
        get => AngleOffsetBindable.Value;
        set => AngleOffsetBindable.Value = value;
    }
    
    public float Spacing;
}
