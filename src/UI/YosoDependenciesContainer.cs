/*
 * Gives its children the usual dependencies wrapped as ruleset dependencies for a YosoRuleset.
 * That ruleset is found by creating an instance of every available ruleset in the RulesetStore and
 * taking the first of that type, or null if none matches.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.UI;
using System.Linq;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class YosoDependenciesContainer : Container
    {
        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            var dependencies = new DependencyContainer(base.CreateChildDependencies(parent));
            return new DrawableRulesetDependencies(getRuleset(dependencies), dependencies);
        }

        private YosoRuleset getRuleset(DependencyContainer dependencies) => dependencies.Get<RulesetStore>().AvailableRulesets.Select(info => info.CreateInstance()).OfType<YosoRuleset>().FirstOrDefault();
    }
}
