// Stand-in for the osu! game: what a ruleset's drawables are loaded with: its textures, samples, shaders and config.
using System;
using osu.Framework.Allocation;
using osu.Framework.Audio.Sample;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Shaders;
using osu.Framework.Graphics.Textures;
using osu.Framework.IO.Stores;
using osu.Game.Configuration;
using osu.Game.Rulesets.Configuration;
using osu.Game.Skinning;

namespace osu.Game.Rulesets.UI
{
    /// <summary>
    /// Caches, over <c>parent</c>: a <see cref="TextureStore"/> of the ruleset's resources under "Textures"
    /// (falling back to the parent's store), an <see cref="ISampleStore"/>, a <see cref="ShaderManager"/>
    /// over "Shaders", the ruleset (as <see cref="Ruleset"/> and its own type) and its config (as
    /// <see cref="IRulesetConfigManager"/> and its own type), and a <see cref="DefaultSkinSource"/> if the
    /// parent has no skin. A null ruleset adds only the skin.
    /// </summary>
    public class DrawableRulesetDependencies : DependencyContainer, IDisposable
    {
        public TextureStore TextureStore { get; }
        public ISampleStore SampleStore { get; }
        public ShaderManager ShaderManager { get; }
        public IRulesetConfigManager RulesetConfigManager { get; }

        public DrawableRulesetDependencies(Ruleset ruleset, IReadOnlyDependencyContainer parent)
            : base(parent)
        {
            if (parent.Get(typeof(ISkinSource)) == null)
                CacheAs<ISkinSource>(new DefaultSkinSource());

            if (ruleset == null) return;

            CacheAs(typeof(Ruleset), ruleset);
            CacheAs(ruleset.GetType(), ruleset);

            var renderer = parent.Get(typeof(IRenderer)) as IRenderer;
            var resources = ruleset.CreateResourceStore();

            if (resources != null)
            {
                TextureStore = new FallbackTextureStore(renderer, new TextureLoaderStore(new NamespacedResourceStore<byte[]>(resources, "Textures")), parent.Get(typeof(TextureStore)) as TextureStore);
                CacheAs(typeof(TextureStore), TextureStore);

                ShaderManager = new ShaderManager(renderer, new NamespacedResourceStore<byte[]>(resources, "Shaders"));
                CacheAs(typeof(ShaderManager), ShaderManager);
            }

            SampleStore = new SampleStore();
            CacheAs(typeof(ISampleStore), SampleStore);

            RulesetConfigManager = (parent.Get(typeof(IRulesetConfigCache)) as IRulesetConfigCache)?.GetConfigFor(ruleset)
                                   ?? ruleset.CreateConfig(parent.Get(typeof(SettingsStore)) as SettingsStore);

            if (RulesetConfigManager != null)
            {
                CacheAs(typeof(IRulesetConfigManager), RulesetConfigManager);
                CacheAs(RulesetConfigManager.GetType(), RulesetConfigManager);
            }
        }

        public void Dispose()
        {
            TextureStore?.Dispose();
            ShaderManager?.Dispose();
        }

        private class FallbackTextureStore : TextureStore
        {
            private readonly TextureStore fallback;

            public FallbackTextureStore(IRenderer renderer, IResourceStore<TextureUpload> store, TextureStore fallback)
                : base(renderer, store)
            {
                this.fallback = fallback;
            }

            public override Texture Get(string name) => base.Get(name) ?? fallback?.Get(name);
        }
    }
}
