// Stand-in for the osu! game: the game's screens and the stack that holds them.
using osu.Framework.Screens;

namespace osu.Game.Screens
{
    public abstract partial class OsuScreen : Screen
    {
    }

    public partial class OsuScreenStack : ScreenStack
    {
    }
}
