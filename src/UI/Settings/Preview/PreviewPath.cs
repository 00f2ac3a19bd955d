/*
 * Places nine tiles one tile distance apart around the centre. It scrolls them left at a rate
 * derived from elapsed time and wraps any tile that falls past the left edge. Tiles left of centre
 * show their hit glow.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

namespace osu.Game.Rulesets.Yoso.UI.Settings.Preview
{
    public partial class PreviewPath : CompositeDrawable
    {
        /// <summary>
        /// Every child is added as a PreviewTile in the constructor, so the cast holds.
        /// </summary>
        public IEnumerable<PreviewTile> Tiles => InternalChildren.Select(c => (PreviewTile)c);

        private const int tile_count = 9;

        private readonly float width;
        private readonly float stepDuration;

        private double startTime;

        public PreviewPath(float width, float stepDuration)
        {
            this.width = width;
            this.stepDuration = stepDuration;

            RelativeSizeAxes = Axes.Both;

            for (int i = 0; i < tile_count; i++)
            {
                // Index 4 sits at 0. For example, index 1 gets -3 tile distances and index 6 gets
                // +2.
                float x = i == 4 ? 0 : i < 4 ? -Planet.TILE_DISTANCE * (4 - i) : Planet.TILE_DISTANCE * (i - 4);
                // The texture value is i for the first tile and i + 1 after it, so value 1 is
                // never used.
                AddInternal(new PreviewTile(x, (TileIconTexture)(i > 0 ? i + 1 : i)));
            }
        }

        /// <summary>
        /// Called by the container at load so the scroll and the walker loop share one origin.
        /// Until then startTime is 0, and elapsed counts from the clock's start.
        /// </summary>
        public void SetStartTime() => startTime = Time.Current;

        protected override void Update()
        {
            base.Update();

            double elapsed = Time.Current - startTime;

            foreach (PreviewTile child in InternalChildren)
            {
                double x = child.InitialX - Planet.TILE_DISTANCE / stepDuration * elapsed;

                // Keeps shifting the tile right by 540 until it is no more than one tile distance
                // past the left edge of the given width.
                while (x < -width / 2 - Planet.TILE_DISTANCE)
                {
                    x += 540;
                }

                child.X = (float)x;

                child.HitGlow.Alpha = child.X < 0 ? 0.8f : 0;
            }
        }
    }
}
