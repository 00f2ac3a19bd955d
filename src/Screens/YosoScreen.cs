using osu.Game.Screens;

namespace osu.Game.Rulesets.Yoso.Screens
{
    /// <summary>
    /// A screen of this ruleset, pushed onto the game's screen stack.
    /// </summary>
    public abstract partial class YosoScreen : OsuScreen
    {
    }
}
