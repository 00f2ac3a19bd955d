/*
 * A main-screen panel with two danger buttons, side by side, that delete beatmap sets after a
 * confirmation dialog. Confirming disables that button and runs the deletion on a background task.
 * When the task ends, the button is re-enabled on the drawable's own thread. getSetsToDelete
 * chooses each set by its first beatmap only. Sets of this ruleset are chosen, or only those
 * without the supported converter tag. Sets of other rulesets are chosen when the difficulty name
 * carries the "Adofai Converted" marker. load reads the button fields, so it relies on
 * CreateContent having built them first.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;
using osu.Game.Beatmaps;
using osu.Game.Overlays;
using osu.Game.Overlays.Dialog;
using osu.Game.Overlays.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Panels
{
    public partial class YosoMaintenancePanel : YosoMainScreenPanel
    {
        [Resolved]
        private BeatmapManager beatmaps { get; set; }

        /// <summary>
        /// These are assigned inside CreateContent so that load can attach their actions and toggle
        /// Enabled.
        /// </summary>
        private DangerousSettingsButton deleteUnsupported;
        private DangerousSettingsButton deleteAllAdofai;

        protected override string Header => "Maintenance";

        protected override bool Autosize => true;

        /// <summary>
        /// The first column takes half the width and the default Dimension fills the rest; the 2.5
        /// padding on each inner side leaves a 5-unit gap between the buttons.
        /// </summary>
        protected override Drawable CreateContent() => new GridContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            ColumnDimensions = new[]
            {
                new Dimension(GridSizeMode.Relative, 0.5f),
                new Dimension(),
            },
            RowDimensions = new[]
            {
                new Dimension(GridSizeMode.AutoSize)
            },
            Content = new[]
            {
                new Drawable[]
                {
                    new Container
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Padding = new MarginPadding { Right = 2.5f },
                        Child = deleteUnsupported = new DangerousSettingsButton
                        {
                            Padding = new MarginPadding(0),
                            Text = "Delete unsupported maps"
                        }
                    },
                    new Container
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Padding = new MarginPadding { Left = 2.5f },
                        Child = deleteAllAdofai = new DangerousSettingsButton
                        {
                            Padding = new MarginPadding(0),
                            Text = "Delete all converted maps"
                        }
                    }
                }
            }
        };

        [BackgroundDependencyLoader]
        private void load(IDialogOverlay dialogOverlay)
        {
            // If no dialog overlay was resolved, the null-conditional makes the click do nothing.
            deleteUnsupported.Action = () => dialogOverlay?.Push(new DeleteAdofaiMapsDialog("Unsupported maps", () =>
            {
                // Disabling the button stops a second deletion from starting while one is still
                // running.
                deleteUnsupported.Enabled.Value = false;

                // ContinueWith runs whether the task succeeded or faulted, and Schedule moves the
                // re-enable back onto the update thread.
                Task.Run(() =>
                {
                    beatmaps.Delete(getSetsToDelete(true));
                }).ContinueWith(t => Schedule(() => { deleteUnsupported.Enabled.Value = true; }));
            }));

            deleteAllAdofai.Action = () => dialogOverlay?.Push(new DeleteAdofaiMapsDialog("All converted maps", () =>
            {
                deleteAllAdofai.Enabled.Value = false;

                Task.Run(() =>
                {
                    // With no argument, every set of this ruleset is chosen, as well as every
                    // other-ruleset set that has the marker name.
                    beatmaps.Delete(getSetsToDelete());
                }).ContinueWith(t => Schedule(() => { deleteAllAdofai.Enabled.Value = true; }));
            }));
        }

        private List<BeatmapSetInfo> getSetsToDelete(bool unsupportedOnly = false)
        {
            var setsToDelete = new List<BeatmapSetInfo>();

            foreach (var set in beatmaps.GetAllUsableBeatmapSets())
            {
                // A set with no beatmaps is skipped, and only the first beatmap decides for the
                // whole set.
                var beatmap = set.Beatmaps.FirstOrDefault();

                if (beatmap == null)
                    continue;

                if (beatmap.Ruleset.OnlineID == YosoRuleset.ID)
                {
                    // For example, with unsupportedOnly true, a set whose tags contain the
                    // supported version is kept; with it false, the set is deleted whatever its
                    // tags.
                    if (!unsupportedOnly || !beatmap.Metadata.Tags.Contains(YosoRuleset.SUPPORTED_CONVERTER_VERSION))
                        setsToDelete.Add(set);
                }
                else
                {
                    // An empty or null difficulty name is skipped, and the marker check is
                    // case-sensitive.
                    if (!string.IsNullOrEmpty(beatmap.DifficultyName) && beatmap.DifficultyName.Contains("Adofai Converted"))
                        setsToDelete.Add(set);
                }
            }

            return setsToDelete;
        }

        private partial class DeleteAdofaiMapsDialog : PopupDialog
        {
            public DeleteAdofaiMapsDialog(string bodyText, System.Action deleteAction)
            {
                Icon = FontAwesome.Regular.TrashAlt;
                HeaderText = "Confirm deletion of";
                // For example, the dialog reads "Confirm deletion of" over "Unsupported maps?".
                BodyText = $"{bodyText}?";
                Buttons = new PopupDialogButton[]
                {
                    new PopupDialogDangerousButton
                    {
                        // Only this button runs deleteAction; the cancel button just closes the
                        // dialog.
                        Text = @"Yes. Go for it.",
                        Action = deleteAction
                    },
                    new PopupDialogCancelButton
                    {
                        Text = @"No! Abort mission!",
                    },
                };
            }
        }
    }
}
