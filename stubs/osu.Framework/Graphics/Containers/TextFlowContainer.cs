// Stand-in for the osu! framework: a flow of text parts (one sprite text per added part).
using System;
using System.Linq;
using osu.Framework.Graphics.Sprites;

namespace osu.Framework.Graphics.Containers
{
    /// <summary>Each added text becomes a <see cref="SpriteText"/> child, made with the default parameters then the call's own.</summary>
    public partial class TextFlowContainer : FillFlowContainer
    {
        private readonly Action<SpriteText> defaultCreationParameters;

        public TextFlowContainer(Action<SpriteText> defaultCreationParameters = null)
        {
            this.defaultCreationParameters = defaultCreationParameters;
        }

        /// <summary>All parts' text in order; setting it replaces them with one part.</summary>
        public string Text
        {
            get => string.Concat(Children.OfType<SpriteText>().Select(s => s.Text));
            set
            {
                Clear();
                AddText(value);
            }
        }

        public SpriteText AddText(string text, Action<SpriteText> creationParameters = null)
        {
            var part = new SpriteText { Text = text };
            defaultCreationParameters?.Invoke(part);
            creationParameters?.Invoke(part);
            Add(part);
            return part;
        }
    }
}
