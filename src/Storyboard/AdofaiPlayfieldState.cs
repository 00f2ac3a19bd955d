/*
 * Shared camera rotation, zoom, screen scale and position that the storyboard handler reads to
 * place decorations.
 */
using osuTK;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public class AdofaiPlayfieldState
    {
        public float Rotation;
        public float Scale;
        public Vector2 ScreenScale;
        public Vector2 CameraPosition;
    }
}
