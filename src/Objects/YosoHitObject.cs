/*
 * Gives every Yoso hit object a position and combo data, each kept in a Bindable so drawables can
 * follow changes, with plain properties that just read and write those bindables' values; it also
 * fixes the hit windows and judgement type that scoring uses.
 */
using osu.Framework.Bindables;
using osu.Game.Audio;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Objects.Types;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Yoso.Judgements;
using osu.Game.Rulesets.Yoso.Scoring;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Objects
{
    /// <summary>
    /// 判定を持つヒットオブジェクト全体
    /// </summary>
    public abstract class YosoHitObject : HitObject, IHasPosition, IHasXPosition, IHasYPosition, IHasComboInformation
    {
        public int IndexInBeatmap;

        /// <summary>
        /// Backing store for Position; X and Y are read from it, so they change whenever it does.
        /// </summary>
        public readonly Bindable<Vector2> PositionBindable = new Bindable<Vector2>();

        public Bindable<int> IndexInCurrentComboBindable { get; } = new Bindable<int>();
        public Bindable<int> ComboIndexBindable { get; } = new Bindable<int>();
        public Bindable<bool> LastInComboBindable { get; } = new Bindable<bool>();

        /// <summary>
        /// Judged with YosoHitWindows, which allows only Miss, Good and Perfect.
        /// </summary>
        protected override HitWindows CreateHitWindows() => new YosoHitWindows();

        public override Judgement CreateJudgement() => new YosoJudgement();

        public Vector2 Position
        {
            get => PositionBindable.Value;
            set => PositionBindable.Value = value;
        }

        public float X => Position.X;
        public float Y => Position.Y;

        public int IndexInCurrentCombo
        {
            get => IndexInCurrentComboBindable.Value;
            set => IndexInCurrentComboBindable.Value = value;
        }

        public int ComboIndex
        {
            get => ComboIndexBindable.Value;
            set => ComboIndexBindable.Value = value;
        }

        /// <summary>
        /// Unlike the other combo members, NewCombo and ComboOffset are plain properties with no
        /// bindable behind them.
        /// </summary>
        public virtual bool NewCombo { get; set; }

        public virtual bool LastInCombo
        {
            get => LastInComboBindable.Value;
            set => LastInComboBindable.Value = value;
        }

        public int ComboOffset { get; set; }
    }
}
