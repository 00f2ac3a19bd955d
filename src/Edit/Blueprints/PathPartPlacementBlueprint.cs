/*
 * Shows a preview of the next path part while it is being placed in the editor, and commits the
 * part on a left click. On each position update it finds the latest part that starts before the
 * new object and derives an angle offset from the time gap between them. It then chains the
 * preview onto that part's tail, with a rotation built from the previous rotation, the offset and
 * the turn direction. The same offset is written to the hit object when the click ends placement.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using osu.Framework.Allocation;
using osu.Game.Rulesets.Edit;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Edit.UI;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.UI;
using osu.Game.Screens.Edit;
using osuTK;
using osu.Framework.Input.Events;
using osuTK.Input;
using osu.Framework.Utils;
using osu.Framework.Graphics;

namespace osu.Game.Rulesets.Yoso.Edit.Blueprints
{
    public class PathPartPlacementBlueprint : PlacementBlueprint
    {
        private readonly PathPartPiece piece;
        public new PathPart HitObject => (PathPart)base.HitObject;
        [Resolved]
        private EditorBeatmap editorBeatmap { get; set; }

        public PathPartPlacementBlueprint()
            : base(new PathPart())
        {
            InternalChild = piece = new PathPartPiece();
        }

        public override void UpdatePosition(SnapResult result)
        {
            base.UpdatePosition(result);
            var lastPathPart = getLastPathPart(HitObject.StartTime);
            var movingContent = ((YosoPlayfield)result.Playfield).MovingContent;
            var scale = movingContent.Parent.Scale;

            var angleOffset = calculatedAngleOffset(HitObject.StartTime);
            // The turn direction follows the previous part's ClockWise, flipped when that part is
            // Reverse; with no previous part the turn is clockwise.
            bool clockWise = lastPathPart == null ? true : (lastPathPart.Reverse ? !lastPathPart.ClockWise : lastPathPart.ClockWise);
            // Example: with no previous part the offset is 180, so the rotation is 0 + 180 - 180 =
            // 0. After a part at rotation 90 with offset 90 turning counter-clockwise, it is 90 -
            // 90 - 180 = -180 before GetSafeAngle.
            var rotation = ((lastPathPart?.Rotation ?? 0) + (angleOffset * (clockWise ? 1 : -1)) - 180).GetSafeAngle();

            // The first part sits at the origin; each later one starts at the previous part's
            // tail.
            var position = lastPathPart == null ? Vector2.Zero : lastPathPart.Position.GetPathPartTailPosition(lastPathPart.Rotation);

            piece.Position = (position + movingContent.Position + PathPartSelectionBlueprint.GetRotatedOffset(rotation)) * scale;
            piece.Scale = scale;
            piece.Rotation = ((lastPathPart?.Rotation ?? 0) + (angleOffset * (clockWise ? 1 : -1)) - 180).GetSafeAngle();
        }
        protected override bool OnMouseDown(MouseDownEvent e)
        {
            // Only the left button commits; other buttons return false and stay unhandled here.
            if (e.Button == MouseButton.Left)
            {
                HitObject.AngleOffset = calculatedAngleOffset(HitObject.StartTime);
                EndPlacement(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the gap to the previous part onto 0 to 360 degrees over two beats of the timing
        /// point at that part. With a 500 ms beat, a 250 ms gap gives 90, and gaps of 1000 ms or
        /// more give 360. Without a previous part the result is 180.
        /// </summary>
        private float calculatedAngleOffset(double startTime)
        {
            if (allHitObjects.Count() == 0)
                return 180;
            if (getLastPathPart(startTime) == null)
                return 180;

            float value = Interpolation.ValueAt(startTime - getLastPathPart(startTime).StartTime, 0f, 360f, 0, editorBeatmap.PlayableBeatmap.ControlPointInfo.TimingPointAt(getLastPathPart(startTime).StartTime).BeatLength * 2);
            if (value >= 360)
                value = 360;
            return (float)Math.Round(value);
        }
        /// <summary>
        /// Matches strictly earlier parts only, so a part at the same time is never chained onto;
        /// "last" means last in collection order.
        /// </summary>
        private PathPart getLastPathPart(double startTime) => allHitObjects.LastOrDefault(h => h.StartTime < startTime);
        /// <summary>
        /// Casts every beatmap object to PathPart, so the editor beatmap must hold only path parts
        /// or the cast throws.
        /// </summary>
        private IEnumerable<PathPart> allHitObjects => editorBeatmap.HitObjects.Select(h => (PathPart)h);
    }
}
