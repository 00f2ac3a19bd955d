using System.Collections.Generic;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Objects
{
    /// <summary>
    /// A timed tile with per-tile settings for camera, speed, styling and in/out animations.
    /// </summary>
    public class Tile : YosoHitObject
    {
        /// <summary>
        /// Offsets are public fields, not properties.
        /// </summary>
        public double NegativeTimeOffset;
        public double PositiveTimeOffset;

        public CameraState CameraState { get; set; }
        public int CameraOffsetX { get; set; }
        public int CameraOffsetY { get; set; }
        public bool CameraScaleEnabled { get; set; }
        public bool CameraRotationEnabled { get; set; }
        public float CameraRotation { get; set; }

        public double InAnimationDuration { get; set; } = 200;
        public readonly Bindable<bool> ReverseBindable = new BindableBool();

        public double TimePreempt { get; set; } = 5000;
        public readonly Bindable<TileStyle> StyleBindable = new Bindable<TileStyle>(TileStyle.Default);

        public double DelayBeforeOutAnimation { get; set; } = 500;
        public readonly Bindable<TrackDisappearAnimation> OutAnimationBindable = new Bindable<TrackDisappearAnimation>(TrackDisappearAnimation.Fade);
        public readonly Bindable<TrackAppearAnimation> InAnimationBindable = new Bindable<TrackAppearAnimation>(TrackAppearAnimation.Fade);

        /// <summary>
        /// Angles default to 0 and 180 degrees and a clockwise direction; only a BasicTile has an
        /// angle offset.
        /// </summary>
        public bool Clockwise { get; set; } = true;
        public readonly Bindable<(float, float)> Angles = new Bindable<(float, float)>((0, 180));

        /// <summary>
        /// Camera durations default to 1, so camera changes apply almost instantly unless a tile
        /// sets a longer time.
        /// </summary>
        public int CameraMovementDuration { get; set; } = 1;
        public Easing CameraMovementEasing { get; set; } = Easing.Out;

        public float CameraScale { get; set; } = 1;
        public int CameraScaleDuration { get; set; } = 1;
        public Easing CameraScaleEasing { get; set; } = Easing.Out;

        public int CameraRotationDuration { get; set; } = 1;
        public Easing CameraRotationEasing { get; set; } = Easing.Out;

        public readonly Bindable<SpeedState> SpeedChangeState = new Bindable<SpeedState>(SpeedState.Same);

        /// <summary>
        /// Marks the final tile so drawables can bind to it and react when it changes.
        /// </summary>
        public readonly BindableBool IsLast = new BindableBool();

        /// <summary>
        /// These wrapper properties read and write the bindables, so setting them notifies any
        /// bound drawable.
        /// </summary>
        public bool Reverse
        {
            get => ReverseBindable.Value;
            set => ReverseBindable.Value = value;
        }

        public TileStyle Style
        {
            get => StyleBindable.Value;
            set => StyleBindable.Value = value;
        }

        public TrackDisappearAnimation OutAnimation
        {
            get => OutAnimationBindable.Value;
            set => OutAnimationBindable.Value = value;
        }

        public TrackAppearAnimation InAnimation
        {
            get => InAnimationBindable.Value;
            set => InAnimationBindable.Value = value;
        }

        /// <summary>
        /// A tile converted from a level: its drawable follows the tables below each frame instead
        /// of the in and out animations.
        /// </summary>
        public bool IsLegacy { get; set; }

        public bool UseOutlines { get; set; }

        /// <summary>
        /// Only a playable tile is judged by a press; any other one is judged when its time passes.
        /// </summary>
        public bool Playable { get; set; } = true;

        public bool Hold { get; set; }

        /// <summary>
        /// The tile right after a hold.
        /// </summary>
        public bool HoldEnd { get; set; }

        public int HoldLoops { get; set; }

        public Easing PlanetRotationEasing { get; set; }

        /// <summary>
        /// The track colour from StartTime on, one entry per colour change of this tile.
        /// </summary>
        public AdofaiTransformList<TileColourInfo> ColorTransforms { get; set; } = new AdofaiTransformList<TileColourInfo>(new TileColourInfo { Color = Color4.White, TrackStyle = LegacyTrackStyle.Basic });

        private readonly AdofaiTransformList<float> rotations = new AdofaiTransformList<float>(0);
        private readonly AdofaiTransformList<float> xOffsets = new AdofaiTransformList<float>(0);
        private readonly AdofaiTransformList<float> yOffsets = new AdofaiTransformList<float>(0);
        private readonly AdofaiTransformList<Vector2> scales = new AdofaiTransformList<Vector2>(new Vector2(100));
        private readonly AdofaiTransformList<float> opacities = new AdofaiTransformList<float>(100);

        /// <summary>
        /// Each batch changes only the values it has. The batches must come in the order
        /// TileTransformBatchComparer gives, since the tables are never sorted.
        /// </summary>
        public void AddTransforms(IEnumerable<TileTransformBatch> batches)
        {
            foreach (var batch in batches)
            {
                if (batch.RotationOffset is float rotation) rotations.Add(rotation, batch.StartTime, batch.Duration, batch.Easing);
                if (batch.XOffset is float x) xOffsets.Add(x, batch.StartTime, batch.Duration, batch.Easing);
                if (batch.YOffset is float y) yOffsets.Add(y, batch.StartTime, batch.Duration, batch.Easing);
                if (batch.Scale is Vector2 scale) scales.Add(scale, batch.StartTime, batch.Duration, batch.Easing);
                if (batch.Opacity is float opacity) opacities.Add(opacity, batch.StartTime, batch.Duration, batch.Easing);
            }
        }

        public float RotationAtTime(double time) => rotations.ValueAt(time);

        public Vector2 PositionOffsetAtTime(double time) => new Vector2(xOffsets.ValueAt(time), yOffsets.ValueAt(time));

        /// <summary>
        /// Scale and opacity are percentages: 100 is the tile as it is.
        /// </summary>
        public Vector2 ScaleAtTime(double time) => scales.ValueAt(time);

        public float OpacityAtTime(double time) => opacities.ValueAt(time);

        public Vector2 PositionAtTime(double time) => Position + PositionOffsetAtTime(time);
    }

    public enum InAnimationType
    {
        Fade,
        ZoomOut,
    }

    public enum OutAnimationType
    {
        None,
        Fade,
        ZoomIn,
    }
}
