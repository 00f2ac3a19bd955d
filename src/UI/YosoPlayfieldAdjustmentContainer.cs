/*
 * Centres the playfield, fits a 16:9 box inside it, and lets content lay out in a space 1920 units
 * wide whatever the screen size.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.UI;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class YosoPlayfieldAdjustmentContainer : PlayfieldAdjustmentContainer
    {
        private readonly Container content;
        protected override Container<Drawable> Content => content;

        private const float playfield_size_adjust = 1f;

        public YosoPlayfieldAdjustmentContainer()
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            Size = new Vector2(playfield_size_adjust);
            InternalChild = new Container
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                RelativeSizeAxes = Axes.Both,
                FillMode = FillMode.Fit,
                FillAspectRatio = 16 / 9f,
                Child = content = new ScalingContainer
                {
                    RelativeSizeAxes = Axes.Both
                }
            };
        }

        private partial class ScalingContainer : Container
        {
            protected override void Update()
            {
                base.Update();
                // Each frame the scale maps 1920 units onto the box width, and the relative size
                // is its inverse so the scaled content still fills the box. For a 960 by 540 box,
                // the scale is 0.5 and the size is 2, giving 1920 by 1080 local units shown across
                // 960 by 540.
                Scale = new Vector2(Parent.ChildSize.X / 1920);
                Size = Vector2.Divide(Vector2.One, Scale);
            }
        }
    }
}
