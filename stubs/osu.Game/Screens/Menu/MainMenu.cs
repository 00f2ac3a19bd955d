// Stand-in for the osu! game: the main menu, the screen the game starts on (headless: an empty screen).
namespace osu.Game.Screens.Menu
{
    public partial class MainMenu : OsuScreen
    {
    }
}
