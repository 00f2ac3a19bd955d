// Stand-in for the osu! framework: the composite drawable's drawing side (child masking bounds, its draw node); headless, never run.
using System.Collections.Generic;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;

namespace osu.Framework.Graphics.Containers
{
    public partial class CompositeDrawable
    {
        /// <summary>The screen-space area children are masked to, from the parent's.</summary>
        protected virtual RectangleF ComputeChildMaskingBounds(RectangleF maskingBounds) => Masking ? ScreenSpaceDrawQuad.AABBFloat : maskingBounds;

        protected override DrawNode CreateDrawNode() => new CompositeDrawableDrawNode(this);

        /// <summary>Draws its child draw nodes in order.</summary>
        public class CompositeDrawableDrawNode : DrawNode, ICompositeDrawNode
        {
            protected new CompositeDrawable Source => (CompositeDrawable)base.Source;

            public List<DrawNode> Children { get; set; } = new List<DrawNode>();

            public bool AddChildDrawNodes => true;

            public CompositeDrawableDrawNode(CompositeDrawable source)
                : base(source)
            {
            }

            public override void Draw(IRenderer renderer)
            {
                base.Draw(renderer);

                foreach (var child in Children)
                    child.Draw(renderer);
            }
        }
    }
}
