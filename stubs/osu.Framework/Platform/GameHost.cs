// Stand-in for the osu! framework: the headless host; it holds the top-level dependencies and "opens" URLs by printing them.
using System;
using System.Collections.Generic;
using osu.Framework.Allocation;

namespace osu.Framework.Platform
{
    public class GameHost : IDisposable
    {
        public string Name { get; }

        /// <summary>What the game is loaded with; the host is cached here as <see cref="GameHost"/>.</summary>
        public DependencyContainer Dependencies { get; } = new DependencyContainer();

        private readonly List<string> openedUrls = new List<string>();

        /// <summary>Every URL passed to <see cref="OpenUrlExternally"/>, in order.</summary>
        public IReadOnlyList<string> OpenedUrls
        {
            get
            {
                lock (openedUrls) return openedUrls.ToArray();
            }
        }

        public event Action<string> UrlOpened;

        public GameHost(string name = "headless")
        {
            Name = name;
            Dependencies.CacheAs(typeof(GameHost), this);
            if (GetType() != typeof(GameHost)) Dependencies.Cache(this);
        }

        /// <summary>Headless: records and prints the URL instead of opening a browser.</summary>
        public virtual void OpenUrlExternally(string url)
        {
            lock (openedUrls) openedUrls.Add(url);
            Console.WriteLine($"Opening URL: {url}");
            UrlOpened?.Invoke(url);
        }

        public virtual void Dispose()
        {
        }
    }
}
