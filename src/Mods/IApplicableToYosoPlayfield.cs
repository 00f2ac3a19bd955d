/*
 * Lets a mod act on the Yoso playfield.
 */
using osu.Game.Rulesets.Yoso.UI;

namespace osu.Game.Rulesets.Yoso.Mods
{
    public interface IApplicableToYosoPlayfield
    {
        void ApplyToYosoPlayfield(YosoPlayfield playfield);
    }
}
