// Stand-in for the osu! framework: a container that runs its Action when clicked while enabled.
using System;
using osu.Framework.Bindables;
using osu.Framework.Input.Events;

namespace osu.Framework.Graphics.Containers
{
    public partial class ClickableContainer : Container
    {
        private Action action;

        /// <summary>Setting it also enables the container when the action is not null (unless <see cref="Enabled"/> is disabled).</summary>
        public Action Action
        {
            get => action;
            set
            {
                action = value;
                if (!Enabled.Disabled) Enabled.Value = value != null;
            }
        }

        public readonly BindableBool Enabled = new BindableBool();

        protected override bool OnClick(ClickEvent e)
        {
            if (Enabled.Value) Action?.Invoke();
            return true;
        }
    }
}
