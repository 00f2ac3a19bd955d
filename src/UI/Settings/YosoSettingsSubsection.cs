/*
 * Builds the ruleset's settings panel. It holds a help button, a button that opens the ruleset's
 * own screen, the animated preview, a side-by-side pair of planet colour pickers and a
 * texture-size slider. The colour pickers and the slider bind directly to config bindables, so
 * each edit changes the stored setting. The manager button acts only when the main menu is the
 * current screen; it then pushes the ruleset screen and hides the settings overlay.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Framework.Platform;
using osu.Game.Graphics.Sprites;
using osu.Game.Overlays;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso.Configuration;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Screens;
using osu.Game.Rulesets.Yoso.UI.Settings.Preview;
using osu.Game.Screens;
using osu.Game.Screens.Menu;

namespace osu.Game.Rulesets.Yoso.UI.Settings
{
    public partial class YosoSettingsSubsection : RulesetSettingsSubsection
    {
        protected override LocalisableString Header => "Yoso";

        /// <summary>
        /// Needed to reach the screen stack and the settings overlay when the manager button is
        /// pressed.
        /// </summary>
        [Resolved]
        private OsuGame game { get; set; } = null!;

        public YosoSettingsSubsection(Ruleset ruleset)
            : base(ruleset)
        {
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            // The explicit cast requires the config given to this subsection to be a
            // YosoRulesetConfigManager; any other type throws here during load.
            YosoRulesetConfigManager yosoRulesetConfigManager = (YosoRulesetConfigManager)Config;

            Children = new Drawable[]
            {
                new FAQButton(),

                new SettingsButton
                {
                    Text = "Open Yoso manager",
                    Action = onOpenManagerClicked
                },

                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,

                    Child = new OsuSpriteText
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,

                        Text = "(Available only in the Main Menu)"
                    }
                },

                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,

                    Child = new PreviewContainer()
                },

                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,

                    Children = new Drawable[]
                    {
                        new Container
                        {
                            // Each column takes half the row through its relative width. The
                            // second column is shifted right by half through relative X, which
                            // places the two pickers side by side.
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,

                            Width = 0.5f,

                            Padding = new MarginPadding(10),

                            Child = new PlanetColorSelector
                            {
                                LabelText = "Main planet color",
                                Current = yosoRulesetConfigManager.GetBindable<string>(YosoRulesetSetting.MainPlanetColor)
                            }
                        },

                        new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,

                            RelativePositionAxes = Axes.X,

                            X = 0.5f,
                            Width = 0.5f,

                            Padding = new MarginPadding(10),

                            Child = new PlanetColorSelector
                            {
                                LabelText = "Secondary planet color",
                                Current = yosoRulesetConfigManager.GetBindable<string>(YosoRulesetSetting.SecondaryPlanetColor)
                            }
                        }
                    }
                },

                new SettingsSlider<int>
                {
                    TooltipText = "Reduces VRAM usage for complex storyboards.",
                    LabelText = "Limit texture size",
                    Current = yosoRulesetConfigManager.GetBindable<int>(YosoRulesetSetting.MaxTextureSize)
                }
            };
        }

        /// <summary>
        /// Returns at once unless the main menu is on top, matching the note shown under the
        /// button. Otherwise it pushes the ruleset's main screen and then hides the settings
        /// overlay.
        /// </summary>
        private void onOpenManagerClicked()
        {
            OsuScreenStack? screenStack = game.GetScreenStack();

            if (screenStack!.CurrentScreen is not MainMenu)
            {
                return;
            }

            SettingsOverlay settings = game.GetSettingsOverlay()!;

            screenStack?.Push(new YosoMainScreen());

            if (settings is not null)
            {
                settings.Hide();
            }
        }

        private partial class FAQButton : SettingsButton
        {
            /// <summary>
            /// Resolves the game host at load so the button's action can open the help page outside
            /// the game.
            /// </summary>
            [BackgroundDependencyLoader]
            private void load(GameHost host)
            {
                Text = "FAQ";
                Action = () =>
                {
                    host.OpenUrlExternally("https://support.example/posts/planets-faq");
                };
            }
        }
    }
}
