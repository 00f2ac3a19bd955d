/*
 * Describes an entity whose position, pivot, scale, rotation, parallax, depth, alpha and colour
 * each keep their own AdofaiTransformList, so every property can change over time on its own. An
 * EntityDescriptor comes with it, and CurrentLegacyDepth holds a single depth value beside the
 * LegacyDepths list.
 */
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public interface IAdofaiEntity
    {
        EntityDescriptor EntityDescriptor { get; set; }
        AdofaiTransformList<float> XOffsets { get; set; }
        AdofaiTransformList<float> YOffsets { get; set; }
        AdofaiTransformList<float> XPivotOffsets { get; set; }
        AdofaiTransformList<float> YPivotOffsets { get; set; }
        AdofaiTransformList<Vector2> Scales { get; set; }
        AdofaiTransformList<float> Rotations { get; set; }
        AdofaiTransformList<Vector2> Parallaxes { get; set; }
        AdofaiTransformList<float> XParallaxOffsets { get; set; }
        AdofaiTransformList<float> YParallaxOffsets { get; set; }
        AdofaiTransformList<int> LegacyDepths { get; set; }
        AdofaiTransformList<float> Alphas { get; set; }
        AdofaiTransformList<Color4> Colours { get; set; }
        int CurrentLegacyDepth { get; set; }
    }
}
