using System.ComponentModel;

namespace osu.Game.Rulesets.Yoso
{
    /// <summary>
    /// These are the gameplay actions; the Description texts name them in key binding settings.
    /// </summary>
    public enum YosoAction
    {
        [Description("Hit")]
        Hit,

        [Description("Hit (additional)")]
        HitAdditional,
    }
}
