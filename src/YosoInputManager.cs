using osu.Framework.Input.Bindings;
using osu.Game.Rulesets.UI;

namespace osu.Game.Rulesets.Yoso
{
    /// <summary>
    /// Both actions can be held at once, each at most once.
    /// </summary>
    public partial class YosoInputManager : RulesetInputManager<YosoAction>
    {
        public YosoInputManager(RulesetInfo ruleset)
            : base(ruleset, 0, SimultaneousBindingMode.Unique)
        {
        }
    }
}
