// Stand-in for the osu! framework: textures (headless: only their size is kept) and texture uploads (decoded pixels).
using System;
using System.IO;
using osuTK;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace osu.Framework.Graphics.Textures
{
    /// <summary>An image as the GPU would hold it. Headless, no pixels are kept, only the size.</summary>
    public class Texture : IDisposable
    {
        public Texture(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>Pixels per display unit (2 for an "@2x" image).</summary>
        public float ScaleAdjust { get; set; } = 1;

        public float DisplayWidth => Width / ScaleAdjust;
        public float DisplayHeight => Height / ScaleAdjust;

        /// <summary>The size in pixels.</summary>
        public Vector2 Size => new Vector2(Width, Height);

        public Vector2 DisplaySize => new Vector2(DisplayWidth, DisplayHeight);

        /// <summary>The name it was looked up by, if it came from a store.</summary>
        public string AssetName { get; set; }

        /// <summary>Whether it can be drawn (it has not been disposed).</summary>
        public bool Available => !IsDisposed;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        public override string ToString() => $"{AssetName ?? "texture"} ({Width}x{Height})";
    }

    /// <summary>Decoded RGBA pixels, ready to become a <see cref="Texture"/>.</summary>
    public class TextureUpload : IDisposable
    {
        private Rgba32[] pixels;

        public int Width { get; }
        public int Height { get; }

        public ReadOnlySpan<Rgba32> Data => pixels;

        /// <summary>Takes the pixels of <paramref name="image"/> (the image is disposed).</summary>
        public TextureUpload(Image<Rgba32> image)
        {
            Width = image.Width;
            Height = image.Height;
            pixels = new Rgba32[Width * Height];
            image.CopyPixelDataTo(pixels);
            image.Dispose();
        }

        /// <summary>Decodes an image file (PNG, JPEG, ...).</summary>
        public TextureUpload(Stream stream)
            : this(Image.Load<Rgba32>(stream))
        {
        }

        public void Dispose()
        {
            pixels = Array.Empty<Rgba32>();
            GC.SuppressFinalize(this);
        }
    }
}
