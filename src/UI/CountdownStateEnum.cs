/*
 * Steps of the countdown. Each Description attribute holds a label, empty for None and "Go!" for
 * the last step.
 */
using System.ComponentModel;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Game.Rulesets.Yoso.UI
{
    public enum CountdownStateEnum
    {
        [Description("")]
        None,
        [Description("3")]
        Three,
        [Description("2")]
        Two,
        [Description("1")]
        One,
        [Description("Go!")]
        Go
    }
}
