// Stand-in for the osu! framework: dependency injection ([Resolved], [Cached], [BackgroundDependencyLoader]).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace osu.Framework.Allocation
{
    /// <summary>The method runs when the drawable loads; its parameters are taken from the dependencies.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class BackgroundDependencyLoaderAttribute : Attribute
    {
        public bool PermitNulls { get; }

        public BackgroundDependencyLoaderAttribute(bool permitNulls = false)
        {
            PermitNulls = permitNulls;
        }
    }

    /// <summary>The field or property is set from the dependencies, by its type, when the drawable loads.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ResolvedAttribute : Attribute
    {
        public bool CanBeNull { get; set; }

        public ResolvedAttribute(bool canBeNull = false)
        {
            CanBeNull = canBeNull;
        }
    }

    /// <summary>
    /// On a class: the instance is cached for its children (as <see cref="Type"/> when given).
    /// On a field or property: its value is cached for the children, read when a child asks for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class CachedAttribute : Attribute
    {
        public Type Type { get; set; }

        public CachedAttribute(Type type = null)
        {
            Type = type;
        }
    }

    public class DependencyNotRegisteredException : Exception
    {
        public DependencyNotRegisteredException(Type owner, Type type)
            : base($"{owner?.ReadableName()} requires a dependency of type {type.ReadableName()}, but none was cached.")
        {
        }
    }

    public interface IReadOnlyDependencyContainer
    {
        /// <summary>The cached value for <paramref name="type"/>, or null.</summary>
        object Get(Type type);

        /// <summary>Fills the [Resolved] members and runs the [BackgroundDependencyLoader] methods of <paramref name="instance"/>.</summary>
        void Inject<T>(T instance) where T : class;
    }

    public static class DependencyContainerExtensions
    {
        public static T Get<T>(this IReadOnlyDependencyContainer container) => (T)container.Get(typeof(T));

        public static bool TryGet<T>(this IReadOnlyDependencyContainer container, out T value)
        {
            object v = container.Get(typeof(T));
            value = v is T t ? t : default;
            return v is T;
        }

        internal static string ReadableName(this Type type)
            => type.IsGenericType ? $"{type.Name.Split('`')[0]}<{string.Join(", ", type.GetGenericArguments().Select(ReadableName))}>" : type.Name;
    }

    public class DependencyContainer : IReadOnlyDependencyContainer
    {
        private readonly IReadOnlyDependencyContainer parent;
        private readonly Dictionary<Type, Func<object>> cache = new Dictionary<Type, Func<object>>();

        public DependencyContainer(IReadOnlyDependencyContainer parent = null)
        {
            this.parent = parent;
        }

        /// <summary>Caches the instance as its own runtime type.</summary>
        public void Cache(object instance) => CacheAs(instance.GetType(), instance);

        public void CacheAs<T>(T instance) => CacheAs(typeof(T), instance);

        public void CacheAs(Type type, object instance) => CacheLazy(type, () => instance);

        /// <summary>Caches a value that is read each time it is asked for.</summary>
        public void CacheLazy(Type type, Func<object> getValue)
        {
            // A second value cached for the same type replaces the first here, while osu!framework
            // throws when one container caches a type twice.
            lock (cache) cache[type] = getValue;
        }

        public T Get<T>() => (T)Get(typeof(T));

        /// <summary>Looks for the exact type up the chain first, then for any cached value of a compatible type.</summary>
        public object Get(Type type) => getExact(type) ?? getAssignable(type);

        private object getExact(Type type)
        {
            Func<object> get;
            lock (cache) cache.TryGetValue(type, out get);

            object value = get?.Invoke();
            if (value != null) return value;

            return parent switch
            {
                DependencyContainer dc => dc.getExact(type),
                null => null,
                _ => parent.Get(type),
            };
        }

        /// <summary>
        /// Falls back to any cached value whose type can be assigned to the requested one,
        /// searching this container and then parent containers of this class. osu!framework matches
        /// only the exact type a value was cached as, so it returns nothing here.
        /// </summary>
        private object getAssignable(Type type)
        {
            KeyValuePair<Type, Func<object>>[] entries;
            lock (cache) entries = cache.ToArray();

            foreach (var (key, get) in entries)
            {
                if (type.IsAssignableFrom(key) && get() is object value && type.IsInstanceOfType(value))
                    return value;
            }

            return (parent as DependencyContainer)?.getAssignable(type);
        }

        public void Inject<T>(T instance) where T : class => DependencyActivator.Activate(instance, this);
    }

    /// <summary>Reflection over [Resolved], [BackgroundDependencyLoader] and [Cached], done once per type.</summary>
    internal static class DependencyActivator
    {
        private const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class TypeInfo
        {
            public (MemberInfo member, Type type, bool canBeNull)[] Resolved;
            public (MethodInfo method, bool permitNulls)[] Loaders;
            public (Type cacheAs, MemberInfo member)[] Cached; // member null: the instance itself
        }

        private static readonly ConcurrentDictionary<Type, TypeInfo> infos = new ConcurrentDictionary<Type, TypeInfo>();

        private static TypeInfo infoFor(Type type) => infos.GetOrAdd(type, t =>
        {
            var hierarchy = new List<Type>();
            for (var c = t; c != null && c != typeof(object); c = c.BaseType) hierarchy.Insert(0, c);

            var resolved = new List<(MemberInfo, Type, bool)>();
            var loaders = new List<(MethodInfo, bool)>();
            var cached = new List<(Type, MemberInfo)>();

            foreach (var c in hierarchy)
            {
                foreach (var attr in c.GetCustomAttributes<CachedAttribute>(false))
                    cached.Add((attr.Type ?? c, null));

                foreach (var m in c.GetMembers(members))
                {
                    Type memberType = m switch
                    {
                        FieldInfo f => f.FieldType,
                        PropertyInfo p => p.PropertyType,
                        _ => null,
                    };

                    if (memberType != null)
                    {
                        if (m.GetCustomAttribute<ResolvedAttribute>() is ResolvedAttribute r)
                            resolved.Add((m, memberType, r.CanBeNull));

                        foreach (var attr in m.GetCustomAttributes<CachedAttribute>(false))
                            cached.Add((attr.Type ?? memberType, m));
                    }
                    else if (m is MethodInfo method && method.GetCustomAttribute<BackgroundDependencyLoaderAttribute>() is BackgroundDependencyLoaderAttribute l)
                        loaders.Add((method, l.PermitNulls));
                }
            }

            return new TypeInfo { Resolved = resolved.ToArray(), Loaders = loaders.ToArray(), Cached = cached.ToArray() };
        });

        /// <summary>Sets every [Resolved] member (base classes first).</summary>
        public static void InjectResolved(object target, IReadOnlyDependencyContainer dependencies)
        {
            foreach (var (member, type, canBeNull) in infoFor(target.GetType()).Resolved)
            {
                object value = dependencies.Get(type);
                if (value == null && !canBeNull)
                    throw new DependencyNotRegisteredException(target.GetType(), type);

                if (member is FieldInfo f) f.SetValue(target, value);
                else ((PropertyInfo)member).SetValue(target, value);
            }
        }

        /// <summary>Runs the [BackgroundDependencyLoader] methods, base classes first.</summary>
        public static void RunLoaders(object target, IReadOnlyDependencyContainer dependencies)
        {
            foreach (var (method, permitNulls) in infoFor(target.GetType()).Loaders)
            {
                var args = method.GetParameters().Select(p =>
                {
                    object value = dependencies.Get(p.ParameterType);
                    if (value == null && !permitNulls)
                        throw new DependencyNotRegisteredException(target.GetType(), p.ParameterType);

                    return value;
                }).ToArray();

                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        public static void Activate(object target, IReadOnlyDependencyContainer dependencies)
        {
            InjectResolved(target, dependencies);
            RunLoaders(target, dependencies);
        }

        /// <summary>The parent's dependencies plus whatever the target's [Cached] attributes provide.</summary>
        public static IReadOnlyDependencyContainer CreateChildDependencies(object target, IReadOnlyDependencyContainer parent)
        {
            var cached = infoFor(target.GetType()).Cached;
            if (cached.Length == 0) return parent;

            var container = new DependencyContainer(parent);

            foreach (var (cacheAs, member) in cached)
            {
                switch (member)
                {
                    case null:
                        container.CacheAs(cacheAs, target);
                        break;

                    case FieldInfo f:
                        container.CacheLazy(cacheAs, () => f.GetValue(target));
                        break;

                    case PropertyInfo p:
                        container.CacheLazy(cacheAs, () => p.GetValue(target));
                        break;
                }
            }

            return container;
        }
    }
}
