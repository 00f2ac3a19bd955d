// Stand-in for the osu! framework: a container whose children are alive only between their lifetime start and end.
using System.Collections.Generic;

namespace osu.Framework.Graphics.Containers
{
    /// <summary>
    /// Children are updated only while <c>LifetimeStart &lt;= time &lt; LifetimeEnd</c>; ones added with
    /// <c>withManagedLifetime: false</c> are always alive. Children with <see cref="Drawable.RemoveWhenNotAlive"/>
    /// false stay after their end, so seeking back brings them back.
    /// </summary>
    public partial class LifetimeManagementContainer : CompositeDrawable
    {
        private readonly HashSet<Drawable> unmanaged = new HashSet<Drawable>();

        protected internal void AddInternal(Drawable drawable, bool withManagedLifetime)
        {
            if (!withManagedLifetime) unmanaged.Add(drawable);
            base.AddInternal(drawable);
        }

        protected internal override bool RemoveInternal(Drawable drawable, bool disposeImmediately = false)
        {
            unmanaged.Remove(drawable);
            return base.RemoveInternal(drawable, disposeImmediately);
        }

        internal override bool ShouldBeAlive(Drawable child, double time) => unmanaged.Contains(child) || base.ShouldBeAlive(child, time);
    }
}
