/*
 * Adds Tile-specific editing to the editor's selection handling. Reverse, style, in-animation and
 * out-animation toggles are held as ternary bindables, shown in the context menu and recomputed
 * from the selection in UpdateTernaryStates. When one is switched on, the change is written to the
 * selected tiles inside a single BeginChange/EndChange block. An edit request from a selected
 * blueprint opens an offset selector, kept over that tile every frame, and a camera settings
 * overlay. Offset changes are written back at once, while camera movement, scale and rotation are
 * written only when the overlay raises its save events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.IEnumerableExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.UserInterface;
using osu.Game.Graphics.UserInterface;
using osu.Game.Rulesets.Edit;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Yoso.Edit.Blueprints;
using osu.Game.Rulesets.Yoso.Edit.UI;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osu.Game.Screens.Edit;
using osu.Game.Screens.Edit.Compose.Components;

namespace osu.Game.Rulesets.Yoso.Edit.Blueprints
{
    public class YosoSelectionHandler : EditorSelectionHandler
    {
        public OffsetSelector OffsetSelector { get; private set; } = null!;
        public CameraSettingsOverlay CameraSettingsOverlay { get; private set; } = null!;

        /// <summary>
        /// Bound to the Reverse menu item; the handler added in load applies only True or False, so
        /// an Indeterminate value writes nothing.
        /// </summary>
        private readonly Bindable<TernaryState> selectionReverseState = new Bindable<TernaryState>();

        /// <summary>
        /// One bindable per enum value; createBindables makes the entries of each dictionary
        /// exclusive, so choosing one sets the rest to False.
        /// </summary>
        private readonly Dictionary<TileStyle, Bindable<TernaryState>> selectionStyleStates = new Dictionary<TileStyle, Bindable<TernaryState>>();
        private readonly Dictionary<OutAnimationType, Bindable<TernaryState>> selectionOutAnimationStates = new Dictionary<OutAnimationType, Bindable<TernaryState>>();
        private readonly Dictionary<InAnimationType, Bindable<TernaryState>> selectionInAnimationStates = new Dictionary<InAnimationType, Bindable<TernaryState>>();

        [Resolved]
        private EditorClock clock { get; set; } = null!;
        /// <summary>
        /// Blueprint whose edit panels are open; while it is null, Update stops moving the offset
        /// selector.
        /// </summary>
        private TileSelectionBlueprint? selectedBlueprint;
        /// <summary>
        /// Centred wrapper whose rotation copies the blueprint's each frame, so the offset selector
        /// turns with the tile.
        /// </summary>
        private Container rotatingContainer = null!;
        /// <summary>
        /// Target of the offset binding and the three camera save handlers; it is not cleared when
        /// the selection changes or the handler hides.
        /// </summary>
        private Tile editedTile = null!;
        /// <summary>
        /// Re-bound to OffsetSelector.Current for each new edited tile, so the selector's value
        /// flows through it into the write-back handler.
        /// </summary>
        private readonly BindableInt editedOffset = new BindableInt();

        [BackgroundDependencyLoader]
        private void load()
        {
            // Must run before any context menu is built, because the menu items bind to the
            // dictionary entries created here.
            createBindables();

            AddRangeInternal(new Drawable[]
            {
                rotatingContainer = new Container
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Child = OffsetSelector = new OffsetSelector(),
                },
                CameraSettingsOverlay = new CameraSettingsOverlay()
            });

            selectionReverseState.ValueChanged += state =>
            {
                switch (state.NewValue)
                {
                    case TernaryState.False:
                        setReverseState(false);
                        break;

                    case TernaryState.True:
                        setReverseState(true);
                        break;
                }
            };
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();

            // Any change of selection closes both panels, and clearing selectedBlueprint makes the
            // next edit request open them again.
            OffsetSelector.VisibilityState.Value = CameraSettingsOverlay.VisibilityState.Value = Visibility.Hidden;
            selectedBlueprint = null;

            // Removing and then re-adding the handler keeps a blueprint that stays selected
            // through several selection changes from calling editRequested more than once per
            // request.
            SelectedBlueprints.ForEach(b =>
            {
                var blueprint = (TileSelectionBlueprint)b;
                blueprint.EditRequest -= editRequested;
                blueprint.EditRequest += editRequested;
            });
        }

        /// <summary>
        /// Loads the blueprint's tile into both panels, or toggles their visibility when the same
        /// blueprint asks again.
        /// </summary>
        private void editRequested(TileSelectionBlueprint blueprint)
        {
            editedTile = blueprint.HitObject;
            // A counter-clockwise tile mirrors the selector, and the first value of Angles sets
            // its base rotation.
            OffsetSelector.Mirrored = !editedTile.Clockwise.Value;
            OffsetSelector.Rotation = editedTile.Angles.Value.Item1;

            // A repeated request from the open blueprint flips both panels together, using the
            // selector's state as the reference: visible becomes hidden, and the next request
            // shows them again.
            if (blueprint == selectedBlueprint)
            {
                OffsetSelector.VisibilityState.Value = CameraSettingsOverlay.VisibilityState.Value =
                    OffsetSelector.VisibilityState.Value == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
                return;
            }

            selectedBlueprint = blueprint;

            // UnbindAll drops the previous tile's binding and value-changed handler, so one offset
            // change does not start several handlers.
            editedOffset.UnbindAll();
            // The tile's offset is loaded into the selector before binding and before the handler
            // is attached, so loading alone does not write the tile back.
            OffsetSelector.Current.Value = editedTile.AngleOffset;
            editedOffset.BindTo(OffsetSelector.Current);

            // Each offset change becomes its own undoable change to the edited tile.
            editedOffset.BindValueChanged(offset =>
            {
                EditorBeatmap.BeginChange();
                editedTile.AngleOffset = offset.NewValue;
                EditorBeatmap.Update(editedTile);
                EditorBeatmap.EndChange();
            });

            OffsetSelector.VisibilityState.Value = CameraSettingsOverlay.VisibilityState.Value = Visibility.Visible;

            // Each save handler is removed before the overlay is filled and added again
            // afterwards, so repeated edit requests keep one subscription per event.
            CameraSettingsOverlay.OnMovementSave -= cameraMovementSaveRequested;
            CameraSettingsOverlay.CameraState.Value = editedTile.CameraState;
            CameraSettingsOverlay.XOffset.Value = editedTile.CameraOffsetX;
            CameraSettingsOverlay.YOffset.Value = editedTile.CameraOffsetY;
            CameraSettingsOverlay.MovementDuration.Value = editedTile.CameraMovementDuration;
            CameraSettingsOverlay.MovementEasing.Value = editedTile.CameraMovementEasing;
            CameraSettingsOverlay.SetMovementSaveTextVisibility(false);
            // The movement section opens expanded unless the tile's camera state is Stay.
            CameraSettingsOverlay.MovementSectionExpanded.Value = editedTile.CameraState != CameraState.Stay;
            CameraSettingsOverlay.OnMovementSave += cameraMovementSaveRequested;

            CameraSettingsOverlay.OnScaleSave -= cameraScaleSaveRequested;
            CameraSettingsOverlay.ScaleEnabled.Value = editedTile.CameraScaleEnabled;
            CameraSettingsOverlay.ScaleDuration.Value = editedTile.CameraScaleDuration;
            CameraSettingsOverlay.ScaleEasing.Value = editedTile.CameraScaleEasing;
            CameraSettingsOverlay.ScaleValue.Value = editedTile.CameraScale;
            CameraSettingsOverlay.SetScaleSaveTextVisibility(false);
            CameraSettingsOverlay.ScaleSectionExpanded.Value = editedTile.CameraScaleEnabled;
            CameraSettingsOverlay.OnScaleSave += cameraScaleSaveRequested;

            CameraSettingsOverlay.OnRotationSave -= cameraRotationSaveRequested;
            CameraSettingsOverlay.RotationEnabled.Value = editedTile.CameraRotationEnabled;
            CameraSettingsOverlay.RotationDuration.Value = editedTile.CameraRotationDuration;
            CameraSettingsOverlay.RotationEasing.Value = editedTile.CameraRotationEasing;
            CameraSettingsOverlay.RotationValue.Value = editedTile.CameraRotation;
            CameraSettingsOverlay.SetRotationSaveTextVisibility(false);
            CameraSettingsOverlay.RotationSectionExpanded.Value = editedTile.CameraRotationEnabled;
            CameraSettingsOverlay.OnRotationSave += cameraRotationSaveRequested;
        }

        /// <summary>
        /// Only the Custom state keeps the overlay's offset, duration and easing. Any other state
        /// stores defaults; for example, Stay with XOffset 40 in the overlay saves CameraOffsetX as
        /// 0, duration as 1 and easing as Out.
        /// </summary>
        private void cameraMovementSaveRequested()
        {
            var state = CameraSettingsOverlay.CameraState.Value;

            EditorBeatmap.BeginChange();
            editedTile.CameraState = state;
            editedTile.CameraOffsetX = state == CameraState.Custom ? CameraSettingsOverlay.XOffset.Value : 0;
            editedTile.CameraOffsetY = state == CameraState.Custom ? CameraSettingsOverlay.YOffset.Value : 0;
            editedTile.CameraMovementDuration = state == CameraState.Custom ? CameraSettingsOverlay.MovementDuration.Value : 1;
            editedTile.CameraMovementEasing = state == CameraState.Custom ? CameraSettingsOverlay.MovementEasing.Value : Easing.Out;
            EditorBeatmap.Update(editedTile);
            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// A disabled scale stores scale 1, duration 1 and Out easing, whatever the overlay still
        /// shows.
        /// </summary>
        private void cameraScaleSaveRequested()
        {
            var enabled = CameraSettingsOverlay.ScaleEnabled.Value;

            EditorBeatmap.BeginChange();
            editedTile.CameraScaleEnabled = enabled;
            editedTile.CameraScale = enabled ? CameraSettingsOverlay.ScaleValue.Value : 1;
            editedTile.CameraScaleDuration = enabled ? CameraSettingsOverlay.ScaleDuration.Value : 1;
            editedTile.CameraScaleEasing = enabled ? CameraSettingsOverlay.ScaleEasing.Value : Easing.Out;
            EditorBeatmap.Update(editedTile);
            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// A disabled rotation stores rotation 0, duration 1 and Out easing.
        /// </summary>
        private void cameraRotationSaveRequested()
        {
            var enabled = CameraSettingsOverlay.RotationEnabled.Value;

            EditorBeatmap.BeginChange();
            editedTile.CameraRotationEnabled = enabled;
            editedTile.CameraRotation = enabled ? CameraSettingsOverlay.RotationValue.Value : 0;
            editedTile.CameraRotationDuration = enabled ? CameraSettingsOverlay.RotationDuration.Value : 1;
            editedTile.CameraRotationEasing = enabled ? CameraSettingsOverlay.RotationEasing.Value : Easing.Out;
            EditorBeatmap.Update(editedTile);
            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Copies the open blueprint's position, scale and rotation every frame, so the selector
        /// stays on the tile's drawable.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (selectedBlueprint != null)
            {
                OffsetSelector.Position = selectedBlueprint.EditorTile.Position;
                OffsetSelector.Scale = selectedBlueprint.EditorTile.Scale;
                rotatingContainer.Rotation = selectedBlueprint.Rotation;
            }
        }

        /// <summary>
        /// Applies the Reverse value to every selected Tile. Tiles that already hold the value are
        /// skipped, so only changed tiles get an Update, and the whole loop is one undoable change.
        /// </summary>
        private void setReverseState(bool state)
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                if (h.Reverse == state)
                    continue;

                h.Reverse = state;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Same pattern as setReverseState, applied to Style.
        /// </summary>
        private void setStyle(TileStyle style)
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                if (h.Style == style)
                    continue;

                h.Style = style;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Same pattern, applied to OutAnimation.
        /// </summary>
        private void setOutAnimation(OutAnimationType type)
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                if (h.OutAnimation == type)
                    continue;

                h.OutAnimation = type;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Same pattern, applied to InAnimation.
        /// </summary>
        private void setInAnimation(InAnimationType type)
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                if (h.InAnimation == type)
                    continue;

                h.InAnimation = type;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Builds one bindable per enum value, with the value's name as its Description, which
        /// becomes the menu label. When a bindable turns True, every other bindable in its
        /// dictionary is set to False, which does nothing because the handler acts only on True,
        /// and the value is applied. For example, picking style B while A is True turns A False and
        /// calls setStyle(B). When UpdateTernaryStates sets True, setStyle finds nothing to change.
        /// </summary>
        private void createBindables()
        {
            Enum.GetValues(typeof(TileStyle)).OfType<TileStyle>().ForEach(style =>
            {
                var bindable = new Bindable<TernaryState>
                {
                    Description = style.ToString()
                };

                bindable.ValueChanged += state =>
                {
                    if (state.NewValue == TernaryState.True)
                    {
                        selectionStyleStates.Values.ForEach(b =>
                        {
                            if (b != bindable)
                                b.Value = TernaryState.False;
                        });

                        setStyle(style);
                    }
                };

                selectionStyleStates[style] = bindable;
            });

            Enum.GetValues(typeof(OutAnimationType)).OfType<OutAnimationType>().ForEach(animation =>
            {
                var bindable = new Bindable<TernaryState>
                {
                    Description = animation.ToString()
                };

                bindable.ValueChanged += state =>
                {
                    if (state.NewValue == TernaryState.True)
                    {
                        selectionOutAnimationStates.Values.ForEach(b =>
                        {
                            if (b != bindable)
                                b.Value = TernaryState.False;
                        });

                        setOutAnimation(animation);
                    }
                };

                selectionOutAnimationStates[animation] = bindable;
            });

            Enum.GetValues(typeof(InAnimationType)).OfType<InAnimationType>().ForEach(animation =>
            {
                var bindable = new Bindable<TernaryState>
                {
                    Description = animation.ToString()
                };

                bindable.ValueChanged += state =>
                {
                    if (state.NewValue == TernaryState.True)
                    {
                        selectionInAnimationStates.Values.ForEach(b =>
                        {
                            if (b != bindable)
                                b.Value = TernaryState.False;
                        });

                        setInAnimation(animation);
                    }
                };

                selectionInAnimationStates[animation] = bindable;
            });
        }

        /// <summary>
        /// Sets each tile's TimePreempt so it appears at the current clock time. For example,
        /// StartTime 5000 with the clock at 3000 gives 2000.
        /// </summary>
        private void updateAppearTime()
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            var currentTime = clock.CurrentTime;

            // Shouldn't happen.
            if (hitObjects.Min(t => t.StartTime) < currentTime)
                return;

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                h.TimePreempt = h.StartTime - currentTime;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Sets each tile's DelayBeforeOutAnimation so its out animation starts at the current
        /// clock time. For example, StartTime 5000 with the clock at 6500 gives 1500.
        /// </summary>
        private void updateDisappearTime()
        {
            var hitObjects = EditorBeatmap.SelectedHitObjects.OfType<Tile>();

            var currentTime = clock.CurrentTime;

            // Shouldn't happen.
            if (hitObjects.Max(t => t.StartTime) > currentTime)
                return;

            EditorBeatmap.BeginChange();

            foreach (var h in hitObjects)
            {
                h.DelayBeforeOutAnimation = currentTime - h.StartTime;

                EditorBeatmap.Update(h);
            }

            EditorBeatmap.EndChange();
        }

        /// <summary>
        /// Reverse is offered only when every selected item is a Tile, while the style and
        /// animation submenus are always offered. Each menu item binds to the shared bindable, so a
        /// click runs the handlers built in createBindables.
        /// </summary>
        protected override IEnumerable<MenuItem> GetContextMenuItemsForSelection(IEnumerable<SelectionBlueprint<HitObject>> selection)
        {
            if (selection.All(s => s.Item is Tile))
                yield return new TernaryStateMenuItem("Reverse") { State = { BindTarget = selectionReverseState } };

            yield return new MenuItem("Style")
            {
                Items = selectionStyleStates.Select(kvp => new TernaryStateMenuItem(kvp.Value.Description) { State = { BindTarget = kvp.Value } }).ToArray()
            };

            yield return new MenuItem("In animation")
            {
                Items = selectionInAnimationStates.Select(kvp => new TernaryStateMenuItem(kvp.Value.Description) { State = { BindTarget = kvp.Value } }).ToArray()
            };

            yield return new MenuItem("Out animation")
            {
                Items = selectionOutAnimationStates.Select(kvp => new TernaryStateMenuItem(kvp.Value.Description) { State = { BindTarget = kvp.Value } }).ToArray()
            };

            yield return new OsuMenuItem("Set current time as appear time", MenuItemType.Highlighted, updateAppearTime);
            yield return new OsuMenuItem("Set current time as disappear time", MenuItemType.Highlighted, updateDisappearTime);
        }

        /// <summary>
        /// Recomputes each toggle from the current selection of tiles through
        /// GetStateFromSelection, testing Reverse or equality with that bindable's enum value.
        /// </summary>
        protected override void UpdateTernaryStates()
        {
            base.UpdateTernaryStates();

            selectionReverseState.Value = GetStateFromSelection(EditorBeatmap.SelectedHitObjects.OfType<Tile>(), h => h.Reverse);

            foreach (var (style, styleBindable) in selectionStyleStates)
                styleBindable.Value = GetStateFromSelection(EditorBeatmap.SelectedHitObjects.OfType<Tile>(), h => h.Style == style);

            foreach (var (inAnimation, inAnimationBindable) in selectionInAnimationStates)
                inAnimationBindable.Value = GetStateFromSelection(EditorBeatmap.SelectedHitObjects.OfType<Tile>(), h => h.InAnimation == inAnimation);

            foreach (var (outAnimation, outAnimationBindable) in selectionOutAnimationStates)
                outAnimationBindable.Value = GetStateFromSelection(EditorBeatmap.SelectedHitObjects.OfType<Tile>(), h => h.OutAnimation == outAnimation);
        }

        /// <summary>
        /// Hiding the handler closes both panels and forgets the open blueprint, so the next edit
        /// request opens them fresh.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            selectedBlueprint = null;
            OffsetSelector.VisibilityState.Value = CameraSettingsOverlay.VisibilityState.Value = Visibility.Hidden;
        }
    }
}
