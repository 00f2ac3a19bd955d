/*
 * A full-width dropdown listing every Easing value, whose open menu is capped in height.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.UserInterface;
using osu.Game.Graphics.UserInterface;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class EasingDropdown : OsuEnumDropdown<Easing>
    {
        public EasingDropdown()
        {
            RelativeSizeAxes = Axes.X;
        }

        /// <summary>
        /// Swaps in a menu that stops at 100 units tall.
        /// </summary>
        protected override DropdownMenu CreateMenu() => new EasingMenu();

        private class EasingMenu : OsuDropdownMenu
        {
            public EasingMenu()
            {
                MaxHeight = 100f;
            }
        }
    }
}
