/*
 * A SettingsButton whose constructor sets its padding to zero on every side.
 */
using osu.Framework.Graphics;
using osu.Game.Overlays.Settings;

namespace osu.Game.Rulesets.Yoso.Screens.Main
{
    public partial class NoPaddingSettingsButton : SettingsButton
    {
        public NoPaddingSettingsButton()
        {
            Padding = new MarginPadding(0);
        }
    }
}
