/*
 * Picks absolute or relative time for shaders.
 */
namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders
{
    public enum ShaderTimeFormat
    {
        Absolute,
        Relative
    }
}
