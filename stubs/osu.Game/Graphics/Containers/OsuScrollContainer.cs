// Stand-in for the osu! game: the game's scroll container (headless: the framework's, holding its content).
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Game.Graphics.Containers
{
    public partial class OsuScrollContainer : ScrollContainer<Drawable>
    {
        public OsuScrollContainer(Direction scrollDirection = Direction.Vertical)
            : base(scrollDirection)
        {
        }
    }
}
