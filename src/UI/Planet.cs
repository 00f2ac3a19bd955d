using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI
{
    /// <summary>
    /// A planet that turns around its own position: its body sits <see cref="AbsoluteExpansion"/>
    /// units away in the direction of <see cref="Drawable.Rotation"/> (0 is up), so an expansion of
    /// 1 puts it on the next tile. The orbit ring around the body shows the path of the other
    /// planet while this one is the pivot.
    /// </summary>
    public partial class Planet : CompositeDrawable
    {
        /// <summary>
        /// The distance between two tiles, which is an expansion of 1.
        /// </summary>
        public const float TILE_DISTANCE = 60;

        private const float body_size = 25;

        public readonly Drawable Orbit;

        protected readonly Drawable Body;

        private float expansion;
        private float orbitScale = 1;

        public float Expansion
        {
            get => expansion;
            set
            {
                expansion = value;
                Body.Y = Orbit.Y = -AbsoluteExpansion;
            }
        }

        public float AbsoluteExpansion => Expansion * TILE_DISTANCE;

        public float OrbitScale
        {
            get => orbitScale;
            set
            {
                orbitScale = value;
                Orbit.Scale = new Vector2(value);
            }
        }

        public Planet(Color4 colour)
        {
            Anchor = Origin = Anchor.Centre;

            InternalChildren = new[]
            {
                Orbit = new Circle
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Size = new Vector2(TILE_DISTANCE * 2),
                    Alpha = 0.15f,
                    Colour = Color4.White
                },
                Body = new Circle
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Size = new Vector2(body_size),
                    Colour = colour
                }
            };
        }
    }
}
