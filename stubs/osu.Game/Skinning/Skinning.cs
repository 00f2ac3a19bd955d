// Stand-in for the osu! game: skins as a source of textures, a drawable that follows the skin, and the default skin (no textures of its own).
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Textures;

namespace osu.Game.Skinning
{
    public interface ISkin
    {
        /// <summary>The skin's texture for a component, or null to fall back to the ruleset's own.</summary>
        Texture GetTexture(string componentName);
    }

    public interface ISkinSource : ISkin
    {
        event Action SourceChanged;
    }

    /// <summary>The game's default skin: it has no textures, so everything uses the ruleset's own.</summary>
    public class DefaultSkinSource : ISkinSource
    {
        public event Action SourceChanged;

        public virtual Texture GetTexture(string componentName) => null;

        public void TriggerSourceChanged() => SourceChanged?.Invoke();
    }

    /// <summary>Calls <see cref="SkinChanged"/> when it loads and again (on its next update) whenever the skin changes.</summary>
    public abstract partial class SkinReloadableDrawable : CompositeDrawable
    {
        protected ISkinSource CurrentSkin { get; private set; }

        [BackgroundDependencyLoader]
        private void load(ISkinSource source)
        {
            CurrentSkin = source;
            CurrentSkin.SourceChanged += onSourceChanged;
            SkinChanged(CurrentSkin);
        }

        private void onSourceChanged() => Schedule(() => SkinChanged(CurrentSkin));

        protected virtual void SkinChanged(ISkinSource skin)
        {
        }

        protected override void Dispose(bool isDisposing)
        {
            if (CurrentSkin != null) CurrentSkin.SourceChanged -= onSourceChanged;
            base.Dispose(isDisposing);
        }
    }
}
