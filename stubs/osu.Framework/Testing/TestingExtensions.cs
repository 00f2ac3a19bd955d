// Stand-in for the osu! framework: finding drawables in a tree (tests and tools).
using System.Collections.Generic;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Framework.Testing
{
    public static class TestingExtensions
    {
        /// <summary>Every descendant of type <typeparamref name="T"/> (internal children, depth first, parents before children).</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this Drawable drawable)
        {
            if (drawable is not CompositeDrawable composite) yield break;

            foreach (var child in composite.InternalChildren.ToArrayCopy())
            {
                if (child is T match) yield return match;

                foreach (var descendant in child.ChildrenOfType<T>())
                    yield return descendant;
            }
        }

        private static Drawable[] ToArrayCopy(this IReadOnlyList<Drawable> list)
        {
            var copy = new Drawable[list.Count];
            for (int i = 0; i < copy.Length; i++) copy[i] = list[i];
            return copy;
        }
    }
}
