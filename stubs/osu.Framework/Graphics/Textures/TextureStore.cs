// Stand-in for the osu! framework: texture stores, which decode image resources into textures of known size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using osu.Framework.Graphics.Rendering;
using osu.Framework.IO.Stores;
using SixLabors.ImageSharp;

namespace osu.Framework.Graphics.Textures
{
    /// <summary>Decodes image files from a store of bytes; a missing or undecodable resource gives null.</summary>
    public class TextureLoaderStore : IResourceStore<TextureUpload>
    {
        private readonly IResourceStore<byte[]> store;

        public TextureLoaderStore(IResourceStore<byte[]> store)
        {
            this.store = store;
        }

        public virtual TextureUpload Get(string name)
        {
            using var stream = store?.GetStream(name);
            if (stream == null) return null;

            try
            {
                return new TextureUpload(stream);
            }
            catch (Exception e) when (e is ImageFormatException or InvalidImageContentException or NotSupportedException)
            {
                return null;
            }
        }

        public virtual Task<TextureUpload> GetAsync(string name, CancellationToken cancellationToken = default) => Task.Run(() => Get(name), cancellationToken);

        public Stream GetStream(string name) => store?.GetStream(name);

        public IEnumerable<string> GetAvailableResources() => store?.GetAvailableResources() ?? Array.Empty<string>();

        public virtual void Dispose() => store?.Dispose();
    }

    /// <summary>
    /// Textures by name from its texture sources, tried in the order added, each with the name as given
    /// and then with ".png", ".jpg" and ".jpeg". A texture is made once per name; a missing one gives null.
    /// </summary>
    public class TextureStore : IDisposable
    {
        private readonly ResourceStore<TextureUpload> uploads = new ResourceStore<TextureUpload>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public IRenderer Renderer { get; }

        /// <summary>Given to each texture made here (see <see cref="Texture.ScaleAdjust"/>).</summary>
        public float ScaleAdjust { get; set; }

        public TextureStore(IRenderer renderer = null, IResourceStore<TextureUpload> store = null, float scaleAdjust = 1)
        {
            Renderer = renderer;
            ScaleAdjust = scaleAdjust;

            uploads.AddExtension("png");
            uploads.AddExtension("jpg");
            uploads.AddExtension("jpeg");

            if (store != null) AddTextureSource(store);
        }

        public void AddTextureSource(IResourceStore<TextureUpload> store) => uploads.AddStore(store);

        public virtual Texture Get(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            lock (textures)
            {
                if (textures.TryGetValue(name, out var cached) && cached.Available) return cached;

                using var upload = uploads.Get(name);
                if (upload == null) return null;

                return textures[name] = new Texture(upload.Width, upload.Height) { ScaleAdjust = ScaleAdjust, AssetName = name };
            }
        }

        public virtual Task<Texture> GetAsync(string name, CancellationToken cancellationToken = default) => Task.Run(() => Get(name), cancellationToken);

        public virtual void Dispose()
        {
            lock (textures)
            {
                foreach (var t in textures.Values) t.Dispose();
                textures.Clear();
            }

            uploads.Dispose();
        }
    }

    /// <summary>A texture store for large images (no atlas); headless it is the same as <see cref="TextureStore"/>.</summary>
    public class LargeTextureStore : TextureStore
    {
        public LargeTextureStore(IRenderer renderer = null, IResourceStore<TextureUpload> store = null, float scaleAdjust = 1)
            : base(renderer, store, scaleAdjust)
        {
        }
    }
}
