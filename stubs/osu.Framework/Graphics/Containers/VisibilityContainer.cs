// Stand-in for the osu! framework: containers that are shown or hidden through a Visibility state (overlays, popovers, dialogs).
using osu.Framework.Bindables;

namespace osu.Framework.Graphics.Containers
{
    public enum Visibility
    {
        Hidden,
        Visible,
    }

    /// <summary>
    /// <see cref="PopIn"/> / <see cref="PopOut"/> run when <see cref="State"/> changes after the container was loaded;
    /// a change before that is applied in <see cref="LoadComplete"/> (a hidden container then pops out at once).
    /// </summary>
    public abstract partial class VisibilityContainer : Container
    {
        public readonly Bindable<Visibility> State = new Bindable<Visibility>();

        protected VisibilityContainer()
        {
            State.ValueChanged += e =>
            {
                if (IsLoaded) UpdateState(e);
            };
        }

        protected override void LoadComplete()
        {
            if (State.Value == Visibility.Visible) PopIn();
            else
            {
                PopOut();
                FinishTransforms();
            }

            base.LoadComplete();
        }

        public override void Show() => State.Value = Visibility.Visible;

        public override void Hide() => State.Value = Visibility.Hidden;

        protected virtual void UpdateState(ValueChangedEvent<Visibility> state)
        {
            if (state.NewValue == Visibility.Visible) PopIn();
            else PopOut();
        }

        protected virtual void PopIn() => this.FadeIn();

        protected virtual void PopOut() => this.FadeOut();
    }

    /// <summary>A visibility container drawn over other content (headless: input blocking is not modelled).</summary>
    public abstract partial class OverlayContainer : VisibilityContainer
    {
    }

    /// <summary>An overlay that would take keyboard focus while shown.</summary>
    public abstract partial class FocusedOverlayContainer : OverlayContainer
    {
    }
}
