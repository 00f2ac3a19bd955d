// Stand-in for the osu! framework: inputs collected from input handlers (e.g. replays) and applied to an input state.
using System.Collections.Generic;
using osu.Framework.Input.StateChanges;
using osu.Framework.Input.States;

namespace osu.Framework.Input.States
{
    /// <summary>What an input manager knows about held buttons; subclasses add their own parts.</summary>
    public class InputState
    {
    }
}

namespace osu.Framework.Input.StateChanges
{
    /// <summary>One change of input, applied to a state; the handler is told what changed.</summary>
    public interface IInput
    {
        void Apply(InputState state, IInputStateChangeHandler handler);
    }

    public interface IInputStateChangeHandler
    {
        void HandleInputStateChange(InputStateChangeEvent inputStateChange);
    }

    public class InputStateChangeEvent
    {
        public readonly InputState State;
        public readonly IInput Input;

        public InputStateChangeEvent(InputState state, IInput input)
        {
            State = state;
            Input = input;
        }
    }
}

namespace osu.Framework.Input.Handlers
{
    /// <summary>A source of inputs; an input manager collects them each frame.</summary>
    public abstract class InputHandler
    {
        public virtual bool IsActive => true;

        public virtual void CollectPendingInputs(List<IInput> inputs)
        {
        }
    }
}
