// Stand-in for the osu! game: the buttons of the settings (padded at the sides), and the red one for destructive actions.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Localisation;
using osu.Game.Graphics.UserInterfaceV2;

namespace osu.Game.Overlays.Settings
{
    public partial class SettingsButton : RoundedButton, IHasTooltip
    {
        public const float HORIZONTAL_PADDING = 20;

        public LocalisableString TooltipText { get; set; }

        public SettingsButton()
        {
            RelativeSizeAxes = Axes.X;
            Padding = new MarginPadding { Horizontal = HORIZONTAL_PADDING };
        }

        public override string ToString() => $"{GetType().Name}: {Text}";
    }

    public partial class DangerousSettingsButton : SettingsButton
    {
    }
}
