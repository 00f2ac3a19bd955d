namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

/// <summary>
/// Floor and BeatLength are stored on TileInfo. Replacing TileInfo changes both.
/// </summary>
public abstract class LegacyTile
{
    public char LegacyChar { get; set; }
    public float LegacyValue { get; set; }
    public int Floor //shortcuts so u dont have to refer to TileInfo
    {
        get => TileInfo.Floor;
        set => TileInfo.Floor = value;
    }

    public double BeatLength
    {
        get => TileInfo.BeatLength;
        set => TileInfo.BeatLength = value;
    }

    /// <summary>
    /// Double precision, unlike the integer times used by effect and break points.
    /// </summary>
    public double StartTime { get; set; } //the time when this tile is hit
    public float AngleIn { get; set; } //incoming angle. which is the exit angle of the last tile
    public float AngleOut { get; set; } //outgoing angle. which is the position of where to press this tile
    public bool Clockwise { get; set; }
    public bool Playable { get; set; }
    public bool Twirl { get; set; }
    public TileInfo TileInfo { get; set; } = new();
}
