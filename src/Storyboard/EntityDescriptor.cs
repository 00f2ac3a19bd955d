/*
 * Per-decoration lock flags, layer position and relativity that the storyboard handler reads to
 * decide how a decoration follows the camera.
 */
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public struct EntityDescriptor
    {
        public bool LockPos { get; set; }
        public bool LockRot { get; set; }
        public bool LockScale { get; set; }
        public Vector2 PositionOnLayer { get; set; }
        public Relativity RelativeTo { get; set; }
    }
}
