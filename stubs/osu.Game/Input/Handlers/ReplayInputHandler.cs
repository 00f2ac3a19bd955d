// Stand-in for the osu! game: a source of replayed input, and the replayed state of a ruleset's actions.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Input.Handlers;
using osu.Framework.Input.StateChanges;
using osu.Framework.Input.States;
using osu.Game.Rulesets.UI;

namespace osu.Game.Input.Handlers
{
    /// <summary>The ruleset's input manager collects this handler's inputs each frame of gameplay.</summary>
    public abstract class ReplayInputHandler : InputHandler
    {
        /// <summary>
        /// Moves the replay to <paramref name="time"/>; the gameplay clock goes to the returned time, which can
        /// be earlier so that no frame that matters is skipped.
        /// </summary>
        public virtual double SetFrameFromTime(double time) => time;

        public List<IInput> GetPendingInputs()
        {
            var inputs = new List<IInput>();
            CollectPendingInputs(inputs);
            return inputs;
        }
    }

    /// <summary>The actions held at a point of a replay; applying it presses and releases what changed since the last one.</summary>
    public class ReplayState<T> : IInput
        where T : struct
    {
        public List<T> PressedActions = new List<T>();

        public void Apply(InputState state, IInputStateChangeHandler handler)
        {
            if (state is not RulesetInputManagerInputState<T> rulesetState)
                throw new InvalidOperationException($"{nameof(ReplayState<T>)} applies only to the input state of a {nameof(RulesetInputManager<T>)}.");

            var last = rulesetState.LastReplayState?.PressedActions ?? new List<T>();
            var current = PressedActions ?? new List<T>();

            var released = last.Except(current).ToArray();
            var pressed = current.Except(last).ToArray();

            rulesetState.LastReplayState = this;

            if (released.Length > 0 || pressed.Length > 0)
                handler.HandleInputStateChange(new ReplayStateChangeEvent<T>(state, this, released, pressed));
        }
    }

    public class ReplayStateChangeEvent<T> : InputStateChangeEvent
    {
        public readonly T[] ReleasedActions;
        public readonly T[] PressedActions;

        public ReplayStateChangeEvent(InputState state, IInput input, T[] releasedActions, T[] pressedActions)
            : base(state, input)
        {
            ReleasedActions = releasedActions;
            PressedActions = pressedActions;
        }
    }
}
