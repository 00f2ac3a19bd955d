/*
 * Frames of reference that positions and rotations can be measured against.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum Relativity
    {
        Tile,
        LastPosition,
        Player,
        Global,
        RedPlanet,
        BluePlanet,
        Camera,
        CameraAspect,
        LastPositionNoRotation,
    }
}
