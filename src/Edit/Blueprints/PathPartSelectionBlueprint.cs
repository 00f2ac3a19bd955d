/*
 * Draws the selection overlay for a placed path part, using the same piece and offset as the
 * placement preview. Each frame it recomputes position, rotation and scale from the drawable, the
 * moving content that holds it and that content's parent scale. It reports the piece's screen quad
 * as the selection area.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Shapes;
using osu.Game.Graphics;
using osu.Game.Rulesets.Edit;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Objects.Drawables;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Edit.UI;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.Objects.Drawables;
using osu.Game.Rulesets.Yoso.UI;
using osuTK;
using osu.Framework.Graphics.Primitives;

namespace osu.Game.Rulesets.Yoso.Edit.Blueprints
{
    public class PathPartSelectionBlueprint : OverlaySelectionBlueprint
    {
        private readonly PathPartPiece piece;
        private readonly Drawable movingContent;
        protected override bool AlwaysShowWhenSelected => true;
        protected new DrawablePathPart DrawableObject => (DrawablePathPart)base.DrawableObject;
        protected PathPart HitObject => DrawableObject.HitObject;
        private Vector2 playfieldScale => movingContent.Parent.Scale;
        public PathPartSelectionBlueprint(DrawablePathPart drawable)
            : base(drawable)
        {
            // The drawable's grandparent is the moving content, and the moving content's own
            // parent supplies the playfield scale.
            movingContent = DrawableObject.Parent.Parent;
            InternalChild = piece = new PathPartPiece();
        }

        protected override void Update()
        {
            base.Update();
            piece.Position = getPosition();
            piece.Rotation = HitObject.Rotation;
            piece.Scale = playfieldScale;
        }
        public override Quad SelectionQuad => piece.ScreenSpaceDrawQuad;

        private Vector2 getPosition()
        {
            return (DrawableObject.Position + movingContent.Position + GetRotatedOffset(HitObject.Rotation)) * playfieldScale;
        }

        /// <summary>
        /// Halves the 100 by 20 piece size to (50, 10), rotates that point about (10, 10) by the
        /// negated rotation, and subtracts (10, 10) to turn it back into an offset.
        /// </summary>
        public static Vector2 GetRotatedOffset(float rotation) => Vector2.Divide(new Vector2(100, 20), 2).GetRotatedPosition(new Vector2(10), -rotation) - new Vector2(10);
    }
}
