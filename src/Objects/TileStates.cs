/*
 * Enumerations for a tile's speed change, its style and camera states.
 */
namespace osu.Game.Rulesets.Yoso.Objects
{
    public enum SpeedState
    {
        None,
        Same,
        Slow,
        Fast,
    }

    public enum TileStyle
    {
        Default,
    }

    public enum CameraState
    {
    }
}
