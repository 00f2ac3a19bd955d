/*
 * Runs a subclass's CreateTask on a background thread once loaded, under the subclass's progress
 * content and above a cancel button. PrepareForTask runs first on the update thread, and the
 * task's end comes back through Schedule. A cancelled or faulted run calls OnCancel; a run that
 * finishes normally calls InvokeCompletion, which passes Result to OnCompletion. Cancelling goes
 * through an optional confirm dialog and signals the shared CancellationTokenSource, which
 * subclasses can read as well.
 */
using osu.Framework.Allocation;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osu.Game.Graphics.UserInterface;
using osu.Game.Overlays;
using osu.Game.Overlays.Dialog;
using osu.Game.Overlays.Settings;
using osuTK;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter
{
    public abstract partial class DrawableProgressableConverterState<T> : DrawableConverterState
    {
        public Action OnCancel;
        public Action<T> OnCompletion;

        /// <summary>
        /// Created in the constructor and filled by the subclass; OnCompletion receives it only
        /// when the run finishes normally.
        /// </summary>
        protected T Result;

        private DangerousSettingsButton cancelButton;

        /// <summary>
        /// Holds the token source; it stays null until LoadComplete, so callers use the
        /// null-conditional operator.
        /// </summary>
        protected CancellationTokenSource CancellationToken;

        /// <summary>
        /// Without an overlay, tryCancel cancels at once with no confirmation.
        /// </summary>
        [Resolved(canBeNull: true)]
        private IDialogOverlay dialogOverlay { get; set; }

        public override bool IsProgressable => true;

        /// <summary>
        /// Runs before the subclass constructor body, so InitializeResult overrides must not depend
        /// on subclass fields.
        /// </summary>
        public DrawableProgressableConverterState()
        {
            Result = InitializeResult();
        }

        /// <summary>
        /// The first row takes the remaining height and centres the subclass content; the second
        /// row sizes itself to the cancel button.
        /// </summary>
        protected override Drawable CreateContent()
        {
            return new GridContainer
            {
                RelativeSizeAxes = Axes.Both,
                RowDimensions = new[]
                {
                    new Dimension(),
                    new Dimension(GridSizeMode.AutoSize)
                },
                ColumnDimensions = new[]
                {
                    new Dimension()
                },
                Content = new[]
                {
                    new Drawable[]
                    {
                        new FillFlowContainer()
                        {
                            Anchor = Anchor.Centre,
                            Origin = Anchor.Centre,
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Direction = FillDirection.Vertical,
                            Spacing = new Vector2(0, 10),
                            Children = CreateProgressableContent()
                        }
                    },
                    new Drawable[]
                    {
                        new Container
                        {
                            Anchor = Anchor.Centre,
                            Origin = Anchor.Centre,
                            AutoSizeAxes = Axes.Y,
                            Width = 200,
                            Child = cancelButton = new DangerousSettingsButton
                            {
                                Padding = new MarginPadding(0),
                                RelativeSizeAxes = Axes.X,
                                Height = 30,
                                Text = "Cancel",
                                Action = tryCancel
                            }
                        }
                    }
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            PrepareForTask();

            // The source is assigned before the task starts, so Cancel and Dispose can always
            // reach it. A task that threw ends like a cancelled one, not as a completion.
            runTask((CancellationToken = new CancellationTokenSource()).Token)
                .ContinueWith(t => onTaskFinish(t.IsCanceled || t.IsFaulted));
        }

        protected virtual void PrepareForTask()
        {
        }

        /// <summary>
        /// CreateTask runs synchronously inside Task.Run, so the whole job stays off the update
        /// thread. Unwrap makes the returned task end in tcs's state, Canceled or RanToCompletion,
        /// or faulted if CreateTask threw.
        /// </summary>
        private Task runTask(CancellationToken token)
        {
            return Task.Run(async () =>
            {
                var tcs = new TaskCompletionSource<bool>();

                CreateTask(token, tcs);
                // If CreateTask already called SetCanceled, a second SetResult would throw
                // InvalidOperationException. A cancel that CreateTask did not see still cancels.
                if (!token.IsCancellationRequested)
                    tcs.SetResult(true);
                else
                    tcs.TrySetCanceled();

                await Task.Run(() => { });

                return tcs.Task;
            }).Unwrap();
        }

        /// <summary>
        /// ContinueWith calls this on a pool thread; Schedule moves the work to the update thread.
        /// Hiding the overlay closes any confirm dialog still open when the run ends.
        /// </summary>
        private void onTaskFinish(bool isCancelled)
        {
            Schedule(() =>
            {
                (dialogOverlay as DialogOverlay)?.Hide();

                if (isCancelled)
                {
                    OnCancel?.Invoke();
                    return;
                }

                InvokeCompletion();
            });
        }

        /// <summary>
        /// Overrides should call this last, so Result is complete when it is handed out.
        /// </summary>
        protected virtual void InvokeCompletion()
        {
            OnCompletion?.Invoke(Result);
        }

        private void tryCancel()
        {
            if (dialogOverlay != null)
                dialogOverlay.Push(new ConfirmCancelProgressDialog(onCancelClicked));
            else
                onCancelClicked();
        }

        /// <summary>
        /// Disabling the button stops repeat clicks. The token is cancelled before the subclass
        /// hook runs, so the hook already sees the request.
        /// </summary>
        private void onCancelClicked()
        {
            cancelButton.Enabled.Value = false;
            cancelButton.Text = "Cancelling...";

            CancellationToken?.Cancel();
            OnCancelClicked();
        }

        protected virtual void OnCancelClicked() { }

        /// <summary>
        /// Signals the running task to stop at its next check when this drawable is disposed.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            CancellationToken?.Cancel();
            base.Dispose(isDisposing);
        }

        protected abstract T InitializeResult();

        protected abstract Drawable[] CreateProgressableContent();

        /// <summary>
        /// Runs on a background thread. It may call tcs.SetCanceled and return but must not set a
        /// result, since runTask does that, and it must reach the UI only through Schedule.
        /// </summary>
        protected abstract void CreateTask(CancellationToken token, TaskCompletionSource<bool> tcs);

        private partial class ConfirmCancelProgressDialog : PopupDialog
        {
            /// <summary>
            /// The OK button runs onConfirm; the other button only closes the dialog.
            /// </summary>
            public ConfirmCancelProgressDialog(Action onConfirm)
            {
                HeaderText = "Cancel the progress?";
                BodyText = "Last chance to turn back";
                Icon = FontAwesome.Solid.ExclamationTriangle;

                Buttons = new PopupDialogButton[]
                {
                    new PopupDialogOkButton
                    {
                        Text = "Sure!",
                        Action = onConfirm
                    },
                    new PopupDialogCancelButton
                    {
                        Text = "It was a mistake.."
                    }
                };
            }
        }
    }
}
