// Stand-in for the osu! framework: plain shapes (headless: sprites without a texture).
using osu.Framework.Graphics.Sprites;

namespace osu.Framework.Graphics.Shapes
{
    /// <summary>A rectangle of its colour.</summary>
    public partial class Box : Sprite
    {
    }

    /// <summary>A filled circle (or a pill, when not square) of its colour.</summary>
    public partial class Circle : Sprite
    {
    }
}
