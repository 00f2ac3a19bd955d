// Stand-in for the osu! game: the parts of a ruleset that gameplay asks for, with plain defaults.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Input.Bindings;
using osu.Framework.IO.Stores;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.UI;

namespace osu.Game.Rulesets
{
    public abstract partial class Ruleset
    {
        /// <summary>Null: the ruleset can't play converted beatmaps.</summary>
        public virtual IBeatmapConverter CreateBeatmapConverter(IBeatmap beatmap) => null;

        /// <summary>Given a playable beatmap (see <see cref="WorkingBeatmap.GetPlayableBeatmap"/>).</summary>
        public virtual DrawableRuleset CreateDrawableRulesetWith(IBeatmap beatmap, IReadOnlyList<Mod> mods = null) => null;

        public virtual IEnumerable<Mod> GetModsFor(ModType type) => Array.Empty<Mod>();

        public IEnumerable<Mod> CreateAllMods() => Enum.GetValues<ModType>().SelectMany(t => GetModsFor(t) ?? Array.Empty<Mod>()).Where(m => m != null);

        /// <summary>The ruleset's autoplay mod, if it has one.</summary>
        public ModAutoplay GetAutoplayMod() => CreateAllMods().OfType<ModAutoplay>().FirstOrDefault();

        public virtual IEnumerable<KeyBinding> GetDefaultKeyBindings(int variant = 0) => Array.Empty<KeyBinding>();

        public virtual HealthProcessor CreateHealthProcessor(double drainStartTime) => new HealthProcessor();

        public virtual ScoreProcessor CreateScoreProcessor() => new ScoreProcessor();

        /// <summary>The ruleset assembly's embedded files under "Resources" (textures under "Textures", samples under "Samples").</summary>
        public virtual IResourceStore<byte[]> CreateResourceStore() => new NamespacedResourceStore<byte[]>(new DllResourceStore(GetType().Assembly), "Resources");
    }
}
