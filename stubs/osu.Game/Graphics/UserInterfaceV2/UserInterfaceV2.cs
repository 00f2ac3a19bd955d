// Stand-in for the osu! game: the game's newer controls (rounded button, colour picker, popover, directory selector).
using osu.Framework.Graphics.UserInterface;

namespace osu.Game.Graphics.UserInterfaceV2
{
    /// <summary>A button with rounded corners; clicking runs its Action while enabled.</summary>
    public partial class RoundedButton : Button
    {
        public RoundedButton()
        {
            Height = 40;
        }
    }

    /// <summary>Headless: the colour is picked by setting <see cref="ColourPicker.Current"/>.</summary>
    public partial class OsuColourPicker : ColourPicker
    {
    }

    public partial class OsuPopover : Popover
    {
    }

    /// <summary>Headless: a folder is picked by setting <see cref="DirectorySelector.CurrentPath"/>.</summary>
    public partial class OsuDirectorySelector : DirectorySelector
    {
        public OsuDirectorySelector(string initialPath = null)
            : base(initialPath)
        {
        }
    }
}
