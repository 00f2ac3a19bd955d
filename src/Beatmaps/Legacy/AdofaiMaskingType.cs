namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum AdofaiMaskingType
    {
        /// <summary>
        /// None is value 0, the default for StoryboardSprite.MaskingType. The nullable MaskingType
        /// in DecorationTransform is null, not None, when unset.
        /// </summary>
        None,

        /// <summary>The decoration will act as a <i>mask</i>. It will only show decorations that are deeper than it.</summary>
        Mask,

        /// <summary>The decoration will only be visible in the areas where a <i>mask</i> of the same level is located.</summary>
        VisibleInsideMask,

        /// <summary>The decoration will only be visible in the areas where no <i>mask</i> of the same level is located.</summary>
        VisibleOutsideMask,
    }
}
