/*
 * Tracks a progress bar's state: idle, being cancelled, or finished. None is the first value,
 * zero, so a new state field starts at None.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Threading;
using osu.Game.Graphics;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects.Drawables;
using osu.Game.Rulesets.Yoso.Storyboard;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI
{
    public enum ProgressBarState
    {
        None,
        Cancelling,
        Complete
    }
}
