// Stand-in for the osu! game: the animated triangles background (headless: its settings are only kept).
using osu.Framework.Graphics;

namespace osu.Game.Graphics.Backgrounds
{
    public partial class TrianglesV2 : Drawable
    {
        /// <summary>Outline thickness, as a fraction of a triangle's size.</summary>
        public float Thickness { get; set; } = 0.02f;

        /// <summary>How many triangles there are, relative to the default amount.</summary>
        public float SpawnRatio { get; set; } = 1;
    }
}
