// Stand-in for the osu! game: a dialog with a header, a body and buttons; pressing a button runs its action and hides the dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;

namespace osu.Game.Overlays.Dialog
{
    /// <summary>Shown by <see cref="DialogOverlay.Push"/>; removed from it once hidden.</summary>
    public abstract partial class PopupDialog : VisibilityContainer
    {
        private readonly FillFlowContainer<PopupDialogButton> buttonsFlow;

        public LocalisableString HeaderText { get; set; }

        public LocalisableString BodyText { get; set; }

        public IconUsage Icon { get; set; }

        public IEnumerable<PopupDialogButton> Buttons
        {
            get => buttonsFlow.Children;
            set
            {
                buttonsFlow.Clear();

                foreach (var button in value)
                {
                    button.Pressed = () =>
                    {
                        if (State.Value == Visibility.Hidden) return;

                        button.Action?.Invoke();
                        Hide();
                    };
                    buttonsFlow.Add(button);
                }
            }
        }

        protected PopupDialog()
        {
            RelativeSizeAxes = Axes.Both;
            Child = buttonsFlow = new FillFlowContainer<PopupDialogButton>
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
            };
        }

        /// <summary>Presses the first button of type <typeparamref name="T"/>.</summary>
        public void PerformAction<T>() where T : PopupDialogButton => Buttons.OfType<T>().First().TriggerClick();

        public override string ToString() => $"{GetType().Name}: {HeaderText} {BodyText}";
    }

    /// <summary>Clickable even without an action: then it only closes its dialog.</summary>
    public partial class PopupDialogButton : Button
    {
        internal Action Pressed;

        public PopupDialogButton()
        {
            RelativeSizeAxes = Axes.X;
            Height = 50;
            Enabled.Value = true;
        }

        /// <summary>
        /// A click here runs the press at once for every button type, dangerous ones included,
        /// unlike the game, whose dangerous dialog button must be held to confirm.
        /// </summary>
        protected override bool OnClick(ClickEvent e)
        {
            if (!Enabled.Value) return true;

            if (Pressed != null) Pressed();
            else Action?.Invoke();

            return true;
        }

        public override string ToString() => $"{GetType().Name}: {Text}";
    }

    public partial class PopupDialogOkButton : PopupDialogButton
    {
    }

    public partial class PopupDialogCancelButton : PopupDialogButton
    {
    }

    public partial class PopupDialogDangerousButton : PopupDialogButton
    {
    }
}
