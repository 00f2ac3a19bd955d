// Stand-in for the osu! framework: user interface controls (button, checkbox, slider bar, colour picker, directory selector).
using System.IO;
using System.Numerics;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;

namespace osu.Framework.Graphics.UserInterface
{
    /// <summary>A control whose value is a bindable that can be replaced by (bound to) another.</summary>
    public interface IHasCurrentValue<T>
    {
        Bindable<T> Current { get; set; }
    }

    /// <summary>A clickable container with a caption; headless the caption is only kept.</summary>
    public partial class Button : ClickableContainer
    {
        public virtual LocalisableString Text { get; set; }
    }

    /// <summary>Clicking toggles <see cref="Current"/> unless it is disabled.</summary>
    public partial class Checkbox : Container, IHasCurrentValue<bool>
    {
        private readonly BindableWithCurrent<bool> current = new BindableWithCurrent<bool>();

        public Bindable<bool> Current
        {
            get => current;
            set => current.Current = value;
        }

        protected override bool OnClick(ClickEvent e)
        {
            if (!Current.Disabled) Current.Value = !Current.Value;
            base.OnClick(e);
            return true;
        }
    }

    /// <summary>Headless: the value is set through <see cref="Current"/>, which keeps the range and precision of what it is bound to.</summary>
    public abstract partial class SliderBar<T> : Container, IHasCurrentValue<T>
        where T : struct, INumber<T>, IMinMaxValue<T>
    {
        private readonly BindableNumberWithCurrent<T> current = new BindableNumberWithCurrent<T>();

        public Bindable<T> Current
        {
            get => current;
            set => current.Current = value;
        }
    }

    /// <summary>Headless: the colour is picked by setting <see cref="Current"/>.</summary>
    public abstract partial class ColourPicker : CompositeDrawable, IHasCurrentValue<Colour4>
    {
        private readonly BindableWithCurrent<Colour4> current = new BindableWithCurrent<Colour4>(Colour4.White);

        public Bindable<Colour4> Current
        {
            get => current;
            set => current.Current = value;
        }
    }

    /// <summary>Headless: a folder is picked by setting <see cref="CurrentPath"/>; nothing is listed.</summary>
    public abstract partial class DirectorySelector : CompositeDrawable
    {
        public readonly Bindable<DirectoryInfo> CurrentPath = new Bindable<DirectoryInfo>();

        protected DirectorySelector(string initialPath = null)
        {
            if (initialPath != null) CurrentPath.Value = new DirectoryInfo(initialPath);
        }
    }
}
