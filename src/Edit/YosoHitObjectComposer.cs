/*
 * Sets up the Yoso editor's composer with a tile placement tool, the editor playfield and
 * blueprint container, and adds a free-camera toggle. With the toggle on, mouse drags pan the
 * playfield's moving content and Alt plus scroll zooms its scaling container. With it off, this
 * composer refuses drags and passes scrolling to the base handling.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osu.Game.Beatmaps;
using osu.Game.Graphics.UserInterface;
using osu.Game.Rulesets.Edit;
using osu.Game.Rulesets.Edit.Tools;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.UI;
using osu.Game.Screens.Edit.Components.TernaryButtons;
using osu.Game.Screens.Edit.Compose.Components;
using osuTK;
using TernaryState = osu.Game.Graphics.UserInterface.TernaryState;

namespace osu.Game.Rulesets.Yoso.Edit
{
    public class YosoHitObjectComposer : HitObjectComposer<YosoHitObject>
    {
        protected new EditorYosoPlayfield Playfield => (EditorYosoPlayfield)base.Playfield;

        private readonly Bindable<TernaryState> freeCameraToggle = new Bindable<TernaryState>(TernaryState.False);

        public YosoHitObjectComposer(Ruleset ruleset)
            : base(ruleset)
        {
        }

        protected override IReadOnlyList<HitObjectCompositionTool> CompositionTools => new HitObjectCompositionTool[]
        {
            new TileCompositionTool()
        };

        protected override DrawableRuleset<YosoHitObject> CreateDrawableRuleset(Ruleset ruleset, IBeatmap beatmap, IReadOnlyList<Mod> mods = null)
            => new EditorDrawableYosoRuleset(ruleset, beatmap, mods);

        protected override ComposeBlueprintContainer CreateBlueprintContainer() => new YosoBlueprintContainer(this);

        protected override IEnumerable<TernaryButton> CreateTernaryButtons()
            => base.CreateTernaryButtons().Concat(new[]
            {
                new TernaryButton(freeCameraToggle, "Free camera (Alt)", () => new SpriteIcon { Icon = FontAwesome.Solid.Video } )
            });

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // Runs immediately, so the playfield's FreeCamera starts false to match the toggle;
            // only True turns it on.
            freeCameraToggle.BindValueChanged(free => Playfield.FreeCamera.Value = free.NewValue == TernaryState.True, true);
        }

        protected override bool OnDragStart(DragStartEvent e) => freeCameraToggle.Value == TernaryState.True;

        protected override void OnDrag(DragEvent e)
        {
            base.OnDrag(e);

            // Dividing by the scale turns the screen-space delta into content units: at scale 2, a
            // 10-pixel drag moves the content by 5.
            Playfield.MovingContent.Position += Vector2.Divide(e.Delta, Playfield.ScalingContainer.Scale);
        }

        protected override bool OnScroll(ScrollEvent e)
        {
            // Only a False toggle falls through here, so an indeterminate toggle with Alt held
            // still zooms.
            if (freeCameraToggle.Value == TernaryState.False || !GetContainingInputManager().CurrentState.Keyboard.AltPressed)
                return base.OnScroll(e);

            var scale = Playfield.ScalingContainer.Scale;

            // Only the sign of the delta is used. Each notch scales by 1.1 or 0.9, so 1 becomes
            // 1.1 then 1.21 going up, but up then down gives 0.99, not 1.
            scale += (e.ScrollDelta.Y > 0 ? 1 : -1) * scale * 0.1f;

            Playfield.ScalingContainer.Scale = scale;

            // Returning true consumes the scroll.
            return true;
        }
    }
}
