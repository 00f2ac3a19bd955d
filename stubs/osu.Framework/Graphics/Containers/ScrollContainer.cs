// Stand-in for the osu! framework: a scroll container; headless it only holds its content, which grows along the scroll direction.

namespace osu.Framework.Graphics
{
    public enum Direction
    {
        Horizontal,
        Vertical,
    }
}

namespace osu.Framework.Graphics.Containers
{
    public abstract partial class ScrollContainer<T> : Container<T>
        where T : Drawable
    {
        public Direction ScrollDirection { get; }

        /// <summary>Holds the children; relatively sized across the scroll direction and auto-sized along it.</summary>
        public readonly Container<T> ScrollContent;

        protected override Container<T> Content => ScrollContent;

        protected ScrollContainer(Direction scrollDirection = Direction.Vertical)
        {
            ScrollDirection = scrollDirection;
            AddInternal(ScrollContent = new Container<T>
            {
                RelativeSizeAxes = scrollDirection == Direction.Vertical ? Axes.X : Axes.Y,
                AutoSizeAxes = scrollDirection == Direction.Vertical ? Axes.Y : Axes.X,
            });
        }
    }
}
