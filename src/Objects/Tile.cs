using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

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
        public readonly Bindable<OutAnimationType> OutAnimationBindable = new Bindable<OutAnimationType>(OutAnimationType.Fade);
        public readonly Bindable<InAnimationType> InAnimationBindable = new Bindable<InAnimationType>(InAnimationType.Fade);

        /// <summary>
        /// Angles default to 0 and 180 degrees, with an offset of 180 and clockwise direction.
        /// </summary>
        public readonly Bindable<int> AngleOffsetBinable = new Bindable<int>(180);
        public readonly Bindable<bool> Clockwise = new BindableBool(true);
        public readonly Bindable<(int, int)> Angles = new Bindable<(int, int)>((0, 180));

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

        public OutAnimationType OutAnimation
        {
            get => OutAnimationBindable.Value;
            set => OutAnimationBindable.Value = value;
        }

        public InAnimationType InAnimation
        {
            get => InAnimationBindable.Value;
            set => InAnimationBindable.Value = value;
        }

        public int AngleOffset
        {
            get => AngleOffsetBinable.Value;
            set => AngleOffsetBinable.Value = value;
        }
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
