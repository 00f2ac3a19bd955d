// Stand-in for the osu! framework: the game, root of the drawable tree.
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Framework.Platform;

namespace osu.Framework
{
    /// <summary>Started by a host (headless: <see cref="Testing.HeadlessGameRunner"/>), which gives it its clock, size and dependencies.</summary>
    public partial class Game : Container
    {
        public GameHost Host { get; private set; }

        /// <summary>What the game's children are loaded with; the game is cached here as <see cref="Game"/> and as its own type.</summary>
        public new DependencyContainer Dependencies { get; private set; }

        internal void SetHost(GameHost host) => Host = host;

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            Dependencies = new DependencyContainer(base.CreateChildDependencies(parent));
            Dependencies.CacheAs(typeof(Game), this);
            if (GetType() != typeof(Game)) Dependencies.Cache(this);
            return Dependencies;
        }
    }
}
