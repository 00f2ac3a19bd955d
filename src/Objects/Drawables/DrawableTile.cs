/*
 * Draws a tile hit object for its pooled lifetime and judges it from key presses or elapsed time.
 * The base class builds the animated container with its body, icon and glow. The generic class
 * resets all visible state from each applied hit object. Non-legacy tiles animate through
 * transforms scheduled once in UpdateInitialTransforms. Legacy tiles instead sample the hit
 * object's rotation, position, scale, opacity and colour timelines every frame in Update. The
 * appear and disappear animation choices are bindables, linked in OnApply and unlinked in OnFree.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables;

using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Input.Events;
using osu.Game.Rulesets.Objects.Drawables;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osu.Game.Rulesets.Yoso.UI;
using osuTK;
using osuTK.Graphics;

public abstract partial class DrawableTile<T> : DrawableTile
    where T : Tile
{
    /// <summary>
    /// Distance in pixels that the Drop and Rise appear animations travel.
    /// </summary>
    private const int move_animation_offset = 100;
    public new T HitObject => (T)base.HitObject;

    /// <summary>
    /// The drawable becomes alive TimePreempt before the hit time, so the appear animation has room
    /// to play.
    /// </summary>
    protected sealed override double InitialLifetimeOffset => HitObject.TimePreempt;

    private readonly Bindable<TrackDisappearAnimation> outAnimation = new(TrackDisappearAnimation.None);
    private readonly Bindable<TrackAppearAnimation> inAnimation = new(TrackAppearAnimation.None);

    protected DrawableTile(T? h = null)
        : base(h)
    {
        // HitObject may still be null here. In that case updateColour returns early and every
        // value falls back to a neutral default.
        onNewHitObject(h);
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // A non-legacy tile takes its body colour from the accent colour, so it is recoloured
        // whenever that colour changes.
        AccentColour.BindValueChanged(_ => updateColour());
    }

    protected virtual void OnAnglesChanged((float, float) newAngles)
    {
    }

    private void updateColour()
    {
        // Returns for a null or legacy object. Legacy colours are applied per frame in Update.
        if (HitObject?.IsLegacy != false) return;
        Body.TileColourInfo = new TileColourInfo
        {
            TrackStyle = HitObject!.ColorTransforms.Values.Last().Value.TrackStyle,
            Color = AccentColour.Value
        };
        HitGlow.Colour = Color4.White;
    }

    private void onNewHitObject(T? hitobject)
    {
        // A pooled drawable may still carry transforms and state from its previous object. Every
        // animated property is reset here before the new object's data is applied.
        updateColour();

        AnimatedContent.ClearTransforms();
        AnimatedContent.Position = Vector2.Zero;
        AnimatedContent.Scale = Vector2.One;

        AnimatedContent.Rotation = 0;
        AnimatedContent.Alpha = 1;

        // The swirl overrides receive a possibly null object and must handle that case.
        // DrawableBasicTile does.
        TileIcon.UpdateState(hitobject?.IsLast.Value == true, hitobject?.Reverse == true, hitobject?.UseOutlines == true, hitobject?.Clockwise != false, GetSwirlOffset(hitobject!), hitobject?.Angles.Value.Item1 ?? 0, GetSwirlRotation(hitobject!), hitobject?.SpeedChangeState.Value ?? 0, hitobject?.Hold == true, hitobject?.HoldEnd == true);

        Position = hitobject?.Position ?? Vector2.Zero;

        // Defaults to (0, 180) when there is no object, which matches DrawableBasicTilePart's own
        // default angles.
        OnAnglesChanged(hitobject?.Angles.Value ?? (0, 180));
    }

    protected virtual float GetSwirlRotation(T hitobject)
    {
        return 0;
    }

    protected virtual float GetSwirlOffset(T hitobject)
    {
        return 0;
    }

    public override bool OnPressed(KeyBindingPressEvent<YosoAction> action)
    {
        // Unplayable tiles ignore input and are judged by time alone in CheckForResult.
        if (!HitObject.Playable)
        {
            return false;
        }

        if (Judged)
            return false;

        // Runs CheckForResult with userTriggered set to true, using the current time offset.
        UpdateResult(true);

        return true; // this is a pressed event so we're interested in the press
    }

    protected override void CheckForResult(bool userTriggered, double timeOffset)
    {
        if (!HitObject.Playable)
        {
            // Once its time has passed, an unplayable tile is awarded the maximum result without
            // any press.
            if (timeOffset > 0)
            {
                ApplyResult(r => r.Type = r.Judgement.MaxResult);
            }

            return;
        }

        if (!userTriggered)
        {
            // Without a press, a tile is missed only after its hit window has fully closed.
            if (!HitObject.HitWindows.CanBeHit(timeOffset)) ApplyResult(r => r.Type = HitResult.Miss);
            return;
        }

        HitResult result = HitObject.HitWindows.ResultFor(timeOffset);
        // A press outside every window yields None. It is ignored, so a later press can still
        // judge the tile.
        if (result == HitResult.None) return;

        ApplyResult(r => r.Type = result);
    }

    protected override void UpdateInitialTransforms()
    {
        base.UpdateInitialTransforms();

        // The whole tile fades in over InAnimationDuration, starting from when the initial
        // transforms begin.
        this.FadeInFromZero(HitObject.InAnimationDuration, Easing.Out);

        if (!HitObject.IsLegacy)
        {
            switch (inAnimation.Value)
            {
                case TrackAppearAnimation.Drop:
                    // Drop jumps the content 100 pixels up at once, then eases back down to its
                    // resting place. Rise mirrors this from below.
                    AnimatedContent.MoveToOffset(new Vector2(0, -1 * move_animation_offset), 0, Easing.None).Then()
                                   .MoveToOffset(new Vector2(0, 1 * move_animation_offset), HitObject.InAnimationDuration, Easing.Out);
                    break;

                case TrackAppearAnimation.Rise:
                    AnimatedContent.MoveToOffset(new Vector2(0, 1 * move_animation_offset), 0, Easing.None).Then()
                                   .MoveToOffset(new Vector2(0, -1 * move_animation_offset), HitObject.InAnimationDuration, Easing.Out);
                    break;

                case TrackAppearAnimation.Grow:
                    // Grow snaps to 30% scale, then eases back to full size.
                    AnimatedContent.ScaleTo(0.3f, 0, Easing.None).Then()
                                   .ScaleTo(1, HitObject.InAnimationDuration, Easing.Out);
                    break;
            }

            // The out animation is anchored to the beatmap time StartTime +
            // DelayBeforeOutAnimation, not to the moment these transforms are created.
            using (AnimatedContent.BeginAbsoluteSequence(HitObject.StartTime + HitObject.DelayBeforeOutAnimation))
            {
                if (outAnimation.Value == TrackDisappearAnimation.Shrink)
                {
                    AnimatedContent.ScaleTo(0.3f, 250, Easing.Out);
                }
            }
        }

        using (BeginAbsoluteSequence(HitObject.StartTime + HitObject.DelayBeforeOutAnimation))
        {
            // Legacy and non-legacy tiles alike fade out over 250 ms from that same time and
            // expire once the fade ends.
            this.FadeOut(250, Easing.Out).Expire(true);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Only legacy tiles are driven per frame.
        if (!IsAlive || HitObject?.IsLegacy != true)
            return;

        double time = Time.Current;

        AnimatedContent.Rotation = HitObject.RotationAtTime(time);
        AnimatedContent.Position = HitObject.PositionOffsetAtTime(time);
        // Scale and opacity are sampled as percentages. For example, 150 becomes scale 1.5 and 50
        // becomes alpha 0.5.
        AnimatedContent.Scale = HitObject.ScaleAtTime(time) / 100;
        AnimatedContent.Alpha = HitObject.OpacityAtTime(time) / 100f;

        int index = HitObject.ColorTransforms.TransformIndexAt(time);

        // The body colour and glow are rebuilt only when the active colour transform changes, not
        // every frame.
        if (index != lastBodyColorIndex)
        {
            TileColourInfo transform = HitObject.ColorTransforms.Values[index].Value;
            Body.TileColourInfo = transform;

            Color4 glowColor = Color4.White;
            // GlowIntensity is a percentage. When it is absent, the glow is fully opaque.
            glowColor.A = transform.GlowIntensity.HasValue
                ? transform.GlowIntensity.Value / 100f
                : 1;
            HitGlow.Colour = glowColor;
            lastBodyColorIndex = index;
        }

        // The icon fades along with the body's most opaque colour.
        TileIcon.Alpha = Body.Colour.MaxAlpha;
    }

    /// <summary>
    /// -1 matches no transform index, so the first legacy frame always applies a colour.
    /// </summary>
    private int lastBodyColorIndex = -1;

    protected override void OnApply()
    {
        base.OnApply();
        // Cleared so the new object's colour is applied on its first frame, even when its index
        // equals the previous object's.
        lastBodyColorIndex = -1;
        onNewHitObject(HitObject);
        // Linked so the animation choices follow this object. They are unlinked in OnFree before
        // the drawable is reused.
        outAnimation.BindTo(HitObject.OutAnimationBindable);
        inAnimation.BindTo(HitObject.InAnimationBindable);
    }

    protected override void OnFree()
    {
        base.OnFree();
        outAnimation.UnbindFrom(HitObject.OutAnimationBindable);
        inAnimation.UnbindFrom(HitObject.InAnimationBindable);
    }
}

/// <summary>
/// The body, its icon and the hit glow sit in AnimatedContent, which the tile's own animations
/// move, turn, scale and fade.
/// </summary>
public abstract partial class DrawableTile : DrawableYosoHitObject
{
    protected readonly Container AnimatedContent;
    protected readonly DrawableTilePart Body;
    protected readonly TileIcon TileIcon;
    protected readonly TileHitGlow HitGlow;

    protected DrawableTile(Tile? h)
        : base(h)
    {
        // The tile is a 100×100 square centred on its position.
        Anchor = Origin = Anchor.Centre;
        Size = new Vector2(100);

        InternalChild = AnimatedContent = new Container
        {
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            RelativeSizeAxes = Axes.Both,
            Children = new Drawable[]
            {
                Body = CreateTileBody(),
                TileIcon = new TileIcon(),
                HitGlow = new TileHitGlow { Alpha = 0 },
            }
        };
    }

    protected abstract DrawableTilePart CreateTileBody();

    protected override void UpdateInitialTransforms()
    {
        base.UpdateInitialTransforms();
        // Hides the glow every time the initial transforms are rebuilt, so a rewound tile does not
        // keep a glow from an earlier hit.
        HitGlow.FadeOut();
    }

    protected override void UpdateHitStateTransforms(ArmedState state)
    {
        base.UpdateHitStateTransforms(state);

        // The glow lights up when the tile is hit and fades within half a second.
        if (state == ArmedState.Hit)
            HitGlow.FadeTo(0.8f).Then().FadeOut(500, Easing.Out);
    }
}
