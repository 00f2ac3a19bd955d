// Stand-in for the osu! framework: runs an action when disposed (used by `using` blocks).
using System;

namespace osu.Framework.Allocation
{
    public sealed class InvokeOnDisposal : IDisposable
    {
        private Action action;

        public InvokeOnDisposal(Action action)
        {
            this.action = action;
        }

        public void Dispose()
        {
            action?.Invoke();
            action = null;
        }
    }
}
