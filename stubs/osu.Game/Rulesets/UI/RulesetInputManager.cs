// Stand-in for the osu! game: the input of a ruleset's actions (key bindings, replayed input, presses scheduled by time) and the replay recorder.
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Input.StateChanges;
using osu.Framework.Input.States;
using osu.Game.Input.Handlers;
using osu.Game.Replays;
using osu.Game.Rulesets.Replays;
using osu.Game.Scoring;
using osuTK;

namespace osu.Game.Rulesets.UI
{
    /// <summary>
    /// Each update, before its children's: the replay handler's inputs are applied, then the scheduled
    /// presses and releases that are due.
    /// </summary>
    public abstract partial class RulesetInputManager : Container, IInputStateChangeHandler
    {
        public ReplayInputHandler ReplayInputHandler { get; set; }

        protected InputState CurrentState { get; }

        protected RulesetInputManager(InputState initialState)
        {
            CurrentState = initialState;
        }

        /// <summary>Put in front of the action handlers, so it sees every press and release.</summary>
        public abstract ReplayRecorder Recorder { set; }

        /// <summary>The earliest scheduled input after <paramref name="from"/> and at or before <paramref name="to"/>.</summary>
        public abstract double? NextScheduledInputTime(double from, double to);

        protected override void Update()
        {
            base.Update();

            if (ReplayInputHandler?.IsActive == true)
                foreach (var input in ReplayInputHandler.GetPendingInputs())
                    input.Apply(CurrentState, this);

            ApplyScheduledInputs(Time.Current);
        }

        protected abstract void ApplyScheduledInputs(double time);

        public abstract void HandleInputStateChange(InputStateChangeEvent inputStateChange);
    }

    public class RulesetInputManagerInputState<T> : InputState
        where T : struct
    {
        public ReplayState<T> LastReplayState;
    }

    public abstract partial class RulesetInputManager<T> : RulesetInputManager
        where T : struct
    {
        public RulesetKeyBindingContainer<T> KeyBindingContainer { get; }

        protected override Container<Drawable> Content => KeyBindingContainer;

        private readonly List<(double time, T action, bool press)> scheduled = new List<(double, T, bool)>();

        protected RulesetInputManager(RulesetInfo ruleset, int variant, SimultaneousBindingMode unique)
            : base(new RulesetInputManagerInputState<T>())
        {
            InternalChild = KeyBindingContainer = CreateKeyBindingContainer(ruleset, variant, unique);
            KeyBindingContainer.RelativeSizeAxes = Axes.Both;
        }

        protected virtual RulesetKeyBindingContainer<T> CreateKeyBindingContainer(RulesetInfo ruleset, int variant, SimultaneousBindingMode unique)
            => new RulesetKeyBindingContainer<T>(unique);

        public override ReplayRecorder Recorder
        {
            set
            {
                value.Depth = float.MinValue;
                KeyBindingContainer.Add(value);
            }
        }

        /// <summary>Presses <paramref name="action"/> at gameplay time <paramref name="time"/> and releases it <paramref name="holdFor"/> ms later.</summary>
        public void PressAt(double time, T action, double holdFor = 20)
        {
            ScheduleInput(time, action, true);
            ScheduleInput(time + holdFor, action, false);
        }

        public void ScheduleInput(double time, T action, bool press)
        {
            int index = scheduled.Count;
            while (index > 0 && scheduled[index - 1].time > time) index--;
            scheduled.Insert(index, (time, action, press));
        }

        public override double? NextScheduledInputTime(double from, double to)
            => scheduled.Where(s => s.time > from && s.time <= to).Select(s => (double?)s.time).FirstOrDefault();

        protected override void ApplyScheduledInputs(double time)
        {
            while (scheduled.Count > 0 && scheduled[0].time <= time)
            {
                var (_, action, press) = scheduled[0];
                scheduled.RemoveAt(0);

                if (!press)
                {
                    KeyBindingContainer.TriggerReleased(action);
                    continue;
                }

                // A press of a held action starts a new press.
                if (KeyBindingContainer.PressedActions.Contains(action)) KeyBindingContainer.TriggerReleased(action);
                KeyBindingContainer.TriggerPressed(action);
            }
        }

        public override void HandleInputStateChange(InputStateChangeEvent inputStateChange)
        {
            if (inputStateChange is not ReplayStateChangeEvent<T> change) return;

            foreach (var action in change.ReleasedActions) KeyBindingContainer.TriggerReleased(action);
            foreach (var action in change.PressedActions) KeyBindingContainer.TriggerPressed(action);
        }
    }

    /// <summary>The ruleset's actions; headless, no key is bound to them.</summary>
    public partial class RulesetKeyBindingContainer<T> : KeyBindingContainer<T>
        where T : struct
    {
        public RulesetKeyBindingContainer(SimultaneousBindingMode unique)
            : base(unique, KeyCombinationMatchingMode.Any)
        {
        }
    }

    public abstract partial class ReplayRecorder : Drawable
    {
    }

    /// <summary>Adds a frame from <see cref="HandleFrame"/> to the score's replay each time the held actions change.</summary>
    public abstract partial class ReplayRecorder<T> : ReplayRecorder, IKeyBindingHandler<T>
        where T : struct
    {
        private readonly Score target;
        private readonly List<T> pressedActions = new List<T>();

        protected ReplayRecorder(Score target)
        {
            this.target = target;
        }

        public bool OnPressed(KeyBindingPressEvent<T> e)
        {
            pressedActions.Add(e.Action);
            recordFrame();
            return false;
        }

        public void OnReleased(KeyBindingReleaseEvent<T> e)
        {
            pressedActions.Remove(e.Action);
            recordFrame();
        }

        private void recordFrame()
        {
            var frames = target.Replay.Frames;
            var frame = HandleFrame(Vector2.Zero, pressedActions, frames.LastOrDefault());
            if (frame != null) frames.Add(frame);
        }

        protected abstract ReplayFrame HandleFrame(Vector2 mousePosition, List<T> actions, ReplayFrame previousFrame);
    }
}
