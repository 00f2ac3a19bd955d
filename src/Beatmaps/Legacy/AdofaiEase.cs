/*
 * Lists the easing curves a legacy level can name, from sine through bounce, plus the flash
 * variants.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum AdofaiEase
    {
        /// <summary>
        /// Unset is the first value, zero, so an ease that is never assigned reads as Unset rather
        /// than Linear.
        /// </summary>
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash
    }
}
