// Stand-in for the osu! game: the overlay that shows one dialog at a time.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Overlays.Dialog;

namespace osu.Game.Overlays
{
    public interface IDialogOverlay
    {
        /// <summary>Shows <paramref name="dialog"/>, replacing (and hiding) the one shown now.</summary>
        void Push(PopupDialog dialog);

        PopupDialog CurrentDialog { get; }
    }

    /// <summary>Starts hidden; shown while it holds a dialog. Hiding it hides the current dialog too.</summary>
    public partial class DialogOverlay : OverlayContainer, IDialogOverlay
    {
        public PopupDialog CurrentDialog { get; private set; }

        public DialogOverlay()
        {
            RelativeSizeAxes = Axes.Both;
            Depth = float.MinValue;
        }

        public void Push(PopupDialog dialog)
        {
            if (dialog == CurrentDialog) return;

            var last = CurrentDialog;
            CurrentDialog = dialog;
            last?.Hide();

            dialog.State.ValueChanged += e =>
            {
                if (e.NewValue != Visibility.Hidden) return;

                Schedule(() =>
                {
                    if (dialog.Parent == this) Remove(dialog, true);
                });

                if (CurrentDialog != dialog) return;

                CurrentDialog = null;
                Hide();
            };

            Add(dialog);
            dialog.Show();
            Show();
        }

        protected override void PopOut()
        {
            base.PopOut();
            CurrentDialog?.Hide();
        }
    }
}
