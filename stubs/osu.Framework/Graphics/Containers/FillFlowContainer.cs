// Stand-in for the osu! framework: a container that places its children one after another.
using osuTK;

namespace osu.Framework.Graphics.Containers
{
    public partial class FillFlowContainer : FillFlowContainer<Drawable>
    {
    }

    /// <summary>
    /// Places its present children in order, each frame after they update: in a row, a column, or rows
    /// that wrap at the available width (<see cref="FillDirection.Full"/>). Anchors are ignored by the flow.
    /// </summary>
    public partial class FillFlowContainer<T> : Container<T>
        where T : Drawable
    {
        public FillDirection Direction { get; set; } = FillDirection.Full;

        public Vector2 Spacing { get; set; }

        protected override void UpdateAfterChildren()
        {
            base.UpdateAfterChildren();
            PerformLayout();
        }

        public void PerformLayout()
        {
            float maxWidth = (AutoSizeAxes & Axes.X) != 0 ? float.MaxValue : ChildSizeAxis(0);
            float x = 0, y = 0, rowHeight = 0;

            foreach (var child in InternalChildren)
            {
                if (!child.IsPresent) continue;

                float w = child.LayoutSize(0), h = child.LayoutSize(1);

                if (Direction == FillDirection.Vertical)
                    x = 0;
                else if (Direction == FillDirection.Full && x > 0 && x + w > maxWidth)
                {
                    x = 0;
                    y += rowHeight + Spacing.Y;
                    rowHeight = 0;
                }

                // Position so that the child's box (with margin) starts at the cursor.
                child.Position = new Vector2(x - (child.LayoutStart(0) - child.X), y - (child.LayoutStart(1) - child.Y));

                if (Direction == FillDirection.Vertical)
                    y += h + Spacing.Y;
                else
                {
                    x += w + Spacing.X;
                    rowHeight = System.Math.Max(rowHeight, h);
                }
            }
        }
    }
}
