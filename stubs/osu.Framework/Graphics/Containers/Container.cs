// Stand-in for the osu! framework: containers with public children, optionally redirected to an inner content container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace osu.Framework.Graphics.Containers
{
    public partial class Container : Container<Drawable>
    {
    }

    public partial class Container<T> : CompositeDrawable
        where T : Drawable
    {
        /// <summary>Where <see cref="Add"/> and <see cref="Children"/> go; this container unless overridden.</summary>
        protected virtual Container<T> Content => this;

        private Container<T> target => Content ?? this;

        public IReadOnlyList<T> Children
        {
            get
            {
                if (target != this) return target.Children;

                return InternalChildren as IReadOnlyList<T> ?? InternalChildren.Cast<T>().ToArray();
            }
            set
            {
                Clear();
                AddRange(value);
            }
        }

        public T Child
        {
            get
            {
                var children = Children;
                return children.Count == 1 ? children[0] : throw new InvalidOperationException($"{this} has {children.Count} children, not one.");
            }
            set
            {
                Clear();
                Add(value);
            }
        }

        /// <summary>
        /// Adding the content container to itself is not rejected here, unlike the osu! framework,
        /// which throws an InvalidOperationException when the drawable is the content.
        /// </summary>
        public virtual void Add(T drawable)
        {
            if (target != this) target.Add(drawable);
            else AddInternal(drawable);
        }

        public void AddRange(IEnumerable<T> range)
        {
            foreach (var d in range) Add(d);
        }

        public virtual bool Remove(T drawable, bool disposeImmediately = false)
            => target != this ? target.Remove(drawable, disposeImmediately) : RemoveInternal(drawable, disposeImmediately);

        /// <summary>Removes every child, disposing them unless told not to.</summary>
        public virtual void Clear(bool disposeChildren = true)
        {
            if (target != this) target.Clear(disposeChildren);
            else ClearInternal(disposeChildren);
        }

        public void ChangeChildDepth(T child, float newDepth)
        {
            if (target != this) target.ChangeChildDepth(child, newDepth);
            else ChangeInternalChildDepth(child, newDepth);
        }
    }

    /// <summary>A masked container (headless: the circle is not drawn).</summary>
    public partial class CircularContainer : Container
    {
        public CircularContainer()
        {
            Masking = true;
        }
    }
}
