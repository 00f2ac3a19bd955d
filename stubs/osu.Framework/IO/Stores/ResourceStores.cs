// Stand-in for the osu! framework: resource stores (look-up of named resources, e.g. embedded files of an assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace osu.Framework.IO.Stores
{
    public interface IResourceStore<T> : IDisposable
    {
        /// <summary>The resource, or null (default) when missing.</summary>
        T Get(string name);

        Task<T> GetAsync(string name, CancellationToken cancellationToken = default);

        Stream GetStream(string name);

        IEnumerable<string> GetAvailableResources();
    }

    /// <summary>
    /// Looks a name up in each of its stores in the order added, trying the name as given and then with
    /// each added extension (e.g. "hit-glow" then "hit-glow.png").
    /// </summary>
    public class ResourceStore<T> : IResourceStore<T>
        where T : class
    {
        private readonly List<IResourceStore<T>> stores = new List<IResourceStore<T>>();
        private readonly List<string> extensions = new List<string>();

        public ResourceStore(IResourceStore<T> store = null)
        {
            if (store != null) AddStore(store);
        }

        public virtual void AddStore(IResourceStore<T> store)
        {
            lock (stores) stores.Add(store);
        }

        public void AddExtension(string extension)
        {
            extension = extension.Trim('.');
            lock (extensions)
                if (!extensions.Contains(extension)) extensions.Add(extension);
        }

        protected virtual IEnumerable<string> GetFilenames(string name)
        {
            yield return name;

            string[] exts;
            lock (extensions) exts = extensions.ToArray();

            foreach (var ext in exts)
                yield return $"{name}.{ext}";
        }

        private IResourceStore<T>[] snapshot()
        {
            lock (stores) return stores.ToArray();
        }

        public virtual T Get(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            foreach (var store in snapshot())
            foreach (var file in GetFilenames(name))
            {
                var result = store.Get(file);
                if (result != null) return result;
            }

            return null;
        }

        /// <summary>
        /// Each inner store's synchronous Get runs on the thread pool, so no inner store's own
        /// GetAsync is ever called; the framework's ResourceStore awaits each inner store's
        /// GetAsync instead.
        /// </summary>
        public virtual Task<T> GetAsync(string name, CancellationToken cancellationToken = default) => Task.Run(() => Get(name), cancellationToken);

        public virtual Stream GetStream(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            foreach (var store in snapshot())
            foreach (var file in GetFilenames(name))
            {
                var result = store.GetStream(file);
                if (result != null) return result;
            }

            return null;
        }

        public virtual IEnumerable<string> GetAvailableResources() => snapshot().SelectMany(s => s.GetAvailableResources()).Distinct();

        public virtual void Dispose()
        {
            foreach (var s in snapshot()) s.Dispose();
            lock (stores) stores.Clear();
        }
    }

    /// <summary>Prefixes every look-up with a namespace: ("Resources", "Textures/gem.png") looks up "Resources/Textures/gem.png".</summary>
    public class NamespacedResourceStore<T> : ResourceStore<T>
        where T : class
    {
        public string Namespace { get; }

        public NamespacedResourceStore(IResourceStore<T> store, string @namespace)
            : base(store)
        {
            Namespace = @namespace.TrimEnd('/', '.');
        }

        protected override IEnumerable<string> GetFilenames(string name) => base.GetFilenames($"{Namespace}/{name}");

        public override IEnumerable<string> GetAvailableResources()
        {
            // Stores may list names with '/' or with '.' between folders.
            string dotted = Namespace.Replace('/', '.');

            foreach (var name in base.GetAvailableResources())
            {
                if (name.Length <= Namespace.Length || name[Namespace.Length] is not ('/' or '.')) continue;

                if (name.StartsWith(Namespace, StringComparison.OrdinalIgnoreCase) || name.StartsWith(dotted, StringComparison.OrdinalIgnoreCase))
                    yield return name[(Namespace.Length + 1)..];
            }
        }
    }

    /// <summary>
    /// The embedded resources of an assembly. "Resources/Textures/gem.png" finds the manifest resource
    /// "&lt;assembly name&gt;.Resources.Textures.gem.png" ('/' and '\' become '.', case is ignored).
    /// </summary>
    public class DllResourceStore : IResourceStore<byte[]>
    {
        private readonly Assembly assembly;
        private readonly string prefix;
        private readonly Dictionary<string, string> manifestNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public DllResourceStore(Assembly assembly)
        {
            this.assembly = assembly;
            prefix = assembly.GetName().Name + ".";

            foreach (var n in assembly.GetManifestResourceNames())
                manifestNames[n.StartsWith(prefix, StringComparison.Ordinal) ? n[prefix.Length..] : n] = n;
        }

        public Stream GetStream(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            // Only path separators become '.'; the framework's store also turns '-' into '_' in
            // folder names, so a resource under a folder with a dash can be found there but not
            // here.
            string key = name.Replace('/', '.').Replace('\\', '.');
            return manifestNames.TryGetValue(key, out var manifestName) ? assembly.GetManifestResourceStream(manifestName) : null;
        }

        public byte[] Get(string name)
        {
            using var stream = GetStream(name);
            if (stream == null) return null;

            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        /// <summary>
        /// The read is synchronous, the cancellation token is ignored, and an already completed
        /// task is returned; the framework's DllResourceStore reads the stream asynchronously.
        /// </summary>
        public Task<byte[]> GetAsync(string name, CancellationToken cancellationToken = default) => Task.FromResult(Get(name));

        /// <summary>Names relative to the assembly name, with '.' between folders.</summary>
        public IEnumerable<string> GetAvailableResources() => manifestNames.Keys.ToArray();

        public void Dispose()
        {
        }
    }
}
