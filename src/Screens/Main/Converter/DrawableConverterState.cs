/*
 * Base for converter screen states: on load it fills its parent on both axes and shows the
 * drawable from CreateContent as its only child.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter
{
    public abstract partial class DrawableConverterState : CompositeDrawable
    {
        protected abstract Drawable CreateContent();

        public virtual bool IsProgressable => false;

        [BackgroundDependencyLoader]
        private void load()
        {
            RelativeSizeAxes = Axes.Both;
            InternalChild = CreateContent();
        }
    }
}
