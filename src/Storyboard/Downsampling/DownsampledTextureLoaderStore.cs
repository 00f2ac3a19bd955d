/*
 * Wraps another texture upload store and shrinks any image whose larger side exceeds maxSize,
 * keeping the aspect ratio. Get and GetAsync both fetch from the wrapped store and pass the result
 * through limitTextureUploadSize. That method copies the pixels into an ImageSharp image, frees
 * the original upload and returns a new one. GetStream and GetAvailableResources pass straight
 * through. A null wrapped store yields null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using osu.Framework.Graphics.Textures;
using osu.Framework.IO.Stores;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace osu.Game.Rulesets.Yoso.Storyboard.Downsampling
{
    public class DownsampledTextureLoaderStore : IResourceStore<TextureUpload>
    {
        private readonly IResourceStore<TextureUpload> textureStore;
        /// <summary>
        /// This is the limit on the larger side, in pixels. Images at or under it are returned
        /// untouched as the same upload.
        /// </summary>
        private readonly int maxSize;

        public DownsampledTextureLoaderStore(IResourceStore<TextureUpload> textureStore, int maxSize = 2048)
        {
            this.textureStore = textureStore;
            this.maxSize = maxSize;
        }

        public void Dispose()
        {
            // Disposing this store also disposes the wrapped store, so the wrapped store must not
            // be shared with anything that outlives this one.
            textureStore?.Dispose();
        }

        public TextureUpload Get(string name)
        {
            var texture = textureStore?.Get(name);
            if (texture == null)
                return null;

            return limitTextureUploadSize(texture);
        }

        public async Task<TextureUpload> GetAsync(string name, CancellationToken cancellationToken = new CancellationToken())
        {
            if (textureStore == null)
                return null;
            var texture = await textureStore.GetAsync(name, cancellationToken).ConfigureAwait(false);
            if (texture == null)
                return null;

            // The resize runs on the thread pool. The token only prevents it from starting, and
            // then the loaded upload is freed; a resize already running is not stopped.
            try
            {
                return await Task.Run(() => limitTextureUploadSize(texture), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                texture.Dispose();
                throw;
            }
        }

        private TextureUpload limitTextureUploadSize(TextureUpload textureUpload)
        {
            float largestSize = Math.Max(textureUpload.Width, textureUpload.Height);

            // Both sides are checked through their maximum, so a tall image and a wide image are
            // limited the same way.
            if (largestSize > maxSize)
            {
                var textureSize = new System.Numerics.Vector2(textureUpload.Width, textureUpload.Height);
                var image = Image.LoadPixelData<Rgba32>(textureUpload.Data.ToArray(), textureUpload.Width, textureUpload.Height);
                // The original upload is freed as soon as its pixels are copied, so callers must
                // only use the returned upload.
                textureUpload.Dispose();

                // Dividing both sides by the same factor keeps the aspect ratio, and the int casts
                // truncate. For example, 3000x1000 with maxSize 2048 gives a factor of 1.46484375
                // and a 2048x682 result.
                float scaleFactor = largestSize / maxSize;
                image.Mutate(i => i.Resize(new Size((int)(textureSize.X / scaleFactor), (int)(textureSize.Y / scaleFactor))));

                return new TextureUpload(image);
            }

            return textureUpload;
        }

        /// <summary>
        /// Streams come raw from the wrapped store and are never downsized.
        /// </summary>
        public Stream GetStream(string name) => textureStore?.GetStream(name);

        public IEnumerable<string> GetAvailableResources() => textureStore?.GetAvailableResources() ?? Array.Empty<string>();
    }
}
