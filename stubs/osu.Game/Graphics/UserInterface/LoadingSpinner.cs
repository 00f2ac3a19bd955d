// Stand-in for the osu! game: a spinner shown while something loads; shown and hidden through its Visibility state.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Game.Graphics.UserInterface
{
    public partial class LoadingSpinner : VisibilityContainer
    {
        public LoadingSpinner(bool withBox = false, bool inverted = false)
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
        }
    }
}
