// Stand-in for the osu! game: a text flow that may hold links (src imports this namespace; headless it is a plain text flow).
using System;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace osu.Game.Online.Chat
{
    public partial class LinkFlowContainer : TextFlowContainer
    {
        public LinkFlowContainer(Action<SpriteText> defaultCreationParameters = null)
            : base(defaultCreationParameters)
        {
        }
    }
}
