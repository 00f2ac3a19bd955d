/*
 * Provides a collapsible panel with a clickable header, used as the base for the camera settings
 * sections. Children added to it land in a padded inner flow beneath the header rather than among
 * the section's own children, and the Expanded bindable decides whether that flow is shown.
 * Clicking the header toggles Expanded; the change handler then animates the outer container's
 * height, fades the body and turns the header's arrow, all over 150 ms with OutQuint easing.
 */
using System.Collections.Generic;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Game.Graphics;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.Sprites;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class CameraSettingsSection : Container
    {
        /// <summary>
        /// Used both as the header's height and as the collapsed height, so a collapsed section
        /// shows exactly the header.
        /// </summary>
        private const float header_height = 20f;
        private const float animation_duration = 150f;

        /// <summary>
        /// Defaults to false, and the handler bound in LoadComplete applies it immediately, so
        /// every section starts collapsed.
        /// </summary>
        public readonly BindableBool Expanded = new BindableBool();

        private readonly FillFlowContainer content;
        private readonly Container transformableContent;
        private readonly Container fadingContent;
        private readonly Header header;

        /// <summary>
        /// Redirects Add and Children to the inner flow; for that reason the constructor sets
        /// InternalChild to build the section's own frame.
        /// </summary>
        protected override Container<Drawable> Content => content;

        public CameraSettingsSection(string name)
        {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;

            // AutoSizeDuration and AutoSizeEasing make height changes from auto-sizing animate,
            // which smooths the growth when the body returns on expand.
            InternalChild = transformableContent = new Container
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                AutoSizeDuration = animation_duration,
                AutoSizeEasing = Easing.OutQuint,
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(0f, 5f),
                    Children = new Drawable[]
                    {
                        header = new Header(name)
                        {
                            Action = Expanded.Toggle
                        },
                        fadingContent = new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Masking = true,
                            CornerRadius = 5,
                            Children = new Drawable[]
                            {
                                new Box
                                {
                                    RelativeSizeAxes = Axes.Both,
                                    Colour = Color4.Black.Opacity(0.5f),
                                },
                                new Container
                                {
                                    RelativeSizeAxes = Axes.X,
                                    AutoSizeAxes = Axes.Y,
                                    Padding = new MarginPadding(10f),
                                    Child = content = new FillFlowContainer
                                    {
                                        RelativeSizeAxes = Axes.X,
                                        AutoSizeAxes = Axes.Y,
                                        Direction = FillDirection.Vertical,
                                        Spacing = new Vector2(0, 5),
                                    },
                                }
                            }
                        },
                    }
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            Expanded.BindValueChanged(expanded =>
            {
                if (expanded.NewValue)
                {
                    // Clears any ResizeHeightTo still running from a previous collapse before
                    // auto-sizing resumes, because that transform would otherwise keep writing
                    // Height.
                    transformableContent.ClearTransforms();
                    transformableContent.AutoSizeAxes = Axes.Y;
                    fadingContent.FadeIn(animation_duration, Easing.OutQuint);
                }
                else
                {
                    // Auto-sizing is turned off first because it would otherwise overwrite the
                    // height the resize sets; the height then eases to 20, leaving only the
                    // header.
                    transformableContent.AutoSizeAxes = Axes.None;
                    transformableContent.ResizeHeightTo(header_height, animation_duration, Easing.OutQuint);
                    fadingContent.FadeOut(animation_duration, Easing.OutQuint);
                }

                // Keeps the arrow in step with the state, including the immediate run at load.
                header.Expand(expanded.NewValue);
            }, true);
        }

        /// <summary>
        /// Header button; the section constructor sets its Action to Expanded.Toggle, so each click
        /// flips the section open or shut.
        /// </summary>
        private class Header : OsuHoverContainer
        {
            private readonly Box background;
            private readonly SpriteIcon icon;

            /// <summary>
            /// Hover colours apply only to the background box, so the title text and the arrow keep
            /// their own colour.
            /// </summary>
            protected override IEnumerable<Drawable> EffectTargets => new[] { background };

            public Header(string name)
            {
                RelativeSizeAxes = Axes.X;
                Height = header_height;
                Masking = true;
                CornerRadius = 5;
                Children = new Drawable[]
                {
                    background = new Box
                    {
                        RelativeSizeAxes = Axes.Both
                    },
                    new OsuSpriteText
                    {
                        Margin = new MarginPadding { Left = 10 },
                        Text = name.ToUpper(),
                        Font = OsuFont.GetFont(size: 14, weight: FontWeight.SemiBold),
                        Anchor = Anchor.CentreLeft,
                        Origin = Anchor.CentreLeft,
                    },
                    new Container
                    {
                        Anchor = Anchor.CentreRight,
                        Origin = Anchor.CentreRight,
                        Margin = new MarginPadding { Right = 10 },
                        Size = new Vector2(12),
                        Child = icon = new SpriteIcon
                        {
                            Anchor = Anchor.Centre,
                            Origin = Anchor.Centre,
                            Size = new Vector2(12),
                            Icon = FontAwesome.Solid.AngleDown,
                        }
                    },
                };
            }

            [BackgroundDependencyLoader]
            private void load(OsuColour colours)
            {
                // The idle half-transparent black matches the body's backdrop; hovering tints it
                // with the theme's darker pink.
                IdleColour = Color4.Black.Opacity(0.5f);
                HoverColour = colours.PinkDarker;
            }

            /// <summary>
            /// The arrow points down at 0° when collapsed and turns half a turn to -180° to point
            /// up when expanded.
            /// </summary>
            public void Expand(bool expand) => icon.RotateTo(expand ? -180 : 0, animation_duration, Easing.OutQuint);
        }
    }
}
