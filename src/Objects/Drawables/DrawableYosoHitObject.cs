/*
 * Base for Yoso drawable hit objects: each wraps a YosoHitObject and receives YosoAction key
 * presses and releases. Subclasses must decide how to react to a press.
 */
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Utils;
using osu.Game.Audio;
using osu.Game.Rulesets.Objects.Drawables;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Yoso.Judgements;
using osu.Game.Skinning;
using osu.Game.Utils;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Objects.Drawables
{
    public abstract class DrawableYosoHitObject : DrawableHitObject<YosoHitObject>, IKeyBindingHandler<YosoAction>
    {
        protected DrawableYosoHitObject(YosoHitObject hitObject)
            : base(hitObject)
        {
        }

        /// <summary>
        /// Return true when the press was consumed by this object, which stops it reaching other
        /// handlers.
        /// </summary>
        public abstract bool OnPressed(KeyBindingPressEvent<YosoAction> action);

        /// <summary>
        /// Empty by default, so only subclasses that react to releases need to override it.
        /// </summary>
        public virtual void OnReleased(KeyBindingReleaseEvent<YosoAction> action)
        {
        }
    }
}
