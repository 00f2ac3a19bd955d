/*
 * Shows a changelog that starts as just a button; clicking it shows a spinner, hides the button
 * and sends a releases request. When the request finishes, a scrollable list of releases is
 * scheduled for building; when it fails, a short error text is scheduled instead. Either result is
 * loaded asynchronously, swapped into the content container, and then the spinner is hidden. Each
 * release is marked current, new or old by where it sits relative to the release whose tag equals
 * the ruleset version. Disposal cancels the latest async load and aborts the request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Utils;
using osu.Game.Graphics;
using osu.Framework.Graphics.Shapes;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.Sprites;
using osu.Game.Graphics.UserInterface;
using osu.Game.Overlays;
using osu.Game.Rulesets.Yoso.Online;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Panels
{
  public partial class YosoChangelogPanel : YosoMainScreenPanel
  {
    protected override string Header => "Changelog";
    protected override bool Autosize => false;

    /// <summary>
    /// Kept in a field so Dispose can abort it; it is set only when the button is clicked.
    /// </summary>
    private GetAllReleasesRequest request;
    /// <summary>
    /// Holds the token of the most recent async load; each load creates a new source and overwrites
    /// this one, so Dispose cancels only the latest.
    /// </summary>
    private CancellationTokenSource cancellationToken;
    /// <summary>
    /// Receives whatever the request produced; assigning Child replaces any earlier content.
    /// </summary>
    private Container contentContainer;
    private LoadingSpinner loading;

    private NoPaddingSettingsButton button;

    /// <summary>
    /// Children draw in order, so the spinner sits above the result area and the button, centred at
    /// 70% width, sits on top of both.
    /// </summary>
    protected override Drawable CreateContent() => new Container
    {
      RelativeSizeAxes = Axes.Both,
      Children = new Drawable[]
      {
        contentContainer = new Container
        {
          RelativeSizeAxes = Axes.Both,
        },
        loading = new LoadingSpinner(withBox: false)
        {
          State = { Value = Visibility.Hidden },
        },
        new Container
        {
          Anchor = Anchor.Centre,
          Origin = Anchor.Centre,
          RelativeSizeAxes = Axes.X,
          AutoSizeAxes = Axes.Y,
          Width = 0.7f,
          Child = button = new NoPaddingSettingsButton
          {
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            RelativeSizeAxes = Axes.X,
            Height = 40f,
            Text = "Check latest updates",
            Action = onButtonClicked,
          },
        },
      },
    };

    private void onButtonClicked()
    {
      loading.State.Value = Visibility.Visible;

      // Hiding the button stops further clicks; nothing in this class shows it again, so a panel
      // sends at most one request.
      button.Hide();

      request = new GetAllReleasesRequest(1, 10);

      request.Finished += () => onRequestFinished(request.ResponseObject);
      request.Failed += _ => onRequestFailed();
      request.PerformAsync();
    }

    private void onRequestFinished(List<GitHubRelease> releases)
    {
      // Deferred through Schedule so the drawable changes run on this drawable's update thread.
      Schedule(() =>
      {
        // Starts transparent so it can fade in once its contents have finished loading.
        var scroll = new OsuScrollContainer
        {
          RelativeSizeAxes = Axes.Both,
          Alpha = 0f,
          Child = new ReleasesList(releases),
        };

        // The list is built asynchronously and attached only in the callback; cancelling the token
        // before loading ends skips the callback.
        LoadComponentAsync(scroll, loaded =>
        {
          contentContainer.Child = loaded;

          scroll.FadeIn(200, Easing.OutCubic);
          loading.Hide();
        }, (cancellationToken = new CancellationTokenSource()).Token);
      });
    }

    private void onRequestFailed()
    {
      Schedule(() =>
      {
        // Uses the same async load and token path as the success case, so Dispose can cancel it
        // the same way.
        LoadComponentAsync(new OsuSpriteText
        {
          Anchor = Anchor.Centre,
          Origin = Anchor.Centre,
          Text = "Something went wrong :(",
          Font = OsuFont.GetFont(size: 20, weight: FontWeight.SemiBold),
        }, loaded =>
        {
          contentContainer.Child = loaded;

          loading.Hide();
        }, (cancellationToken = new CancellationTokenSource()).Token);
      });
    }

    protected override void Dispose(bool isDisposing)
    {
      // The pending load is cancelled first so its callback does not attach content to a disposed
      // panel, then the request is stopped.
      cancellationToken?.Cancel();
      request?.Abort();

      base.Dispose(isDisposing);
    }

    private partial class ReleasesList : FillFlowContainer
    {
      private readonly List<GitHubRelease> releases;

      public ReleasesList(List<GitHubRelease> releases)
      {
        this.releases = releases;
      }

      [BackgroundDependencyLoader]
      private void load()
      {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
        Direction = FillDirection.Vertical;
        Spacing = new Vector2(0, 5);

        Padding = new MarginPadding { Right = 15 };

        // Becomes true at the first release whose tag equals the ruleset version and stays true
        // afterwards. With tags v3, v2, v1 and version v2, v3 is New, v2 is Current and v1 is Old;
        // if no tag matches, every release is New.
        var allPrevReleasesAreNew = false;

        foreach (var release in releases)
        {
          allPrevReleasesAreNew = allPrevReleasesAreNew || release.TagName == YosoRuleset.RULESET_VERSION;

          // A tag equal to the version is checked first, so a repeated matching tag is also
          // Current rather than Old.
          var releaseState =
            release.TagName == YosoRuleset.RULESET_VERSION ? YosoReleaseState.Current :
            allPrevReleasesAreNew ? YosoReleaseState.Old :
            YosoReleaseState.New;

          Add(new DrawableRelease(release, releaseState));
        }
      }

      private partial class DrawableRelease : FillFlowContainer
      {
        private readonly GitHubRelease release;
        private readonly YosoReleaseState state;

        [Resolved(canBeNull: true)]
        private OverlayColourProvider? colourProvider { get; set; }

        public DrawableRelease(GitHubRelease release, YosoReleaseState state)
        {
          this.release = release;
          this.state = state;
        }

        [BackgroundDependencyLoader]
        private void load()
        {
          // Kept so the state suffix can be added beside the tag after Children has been assigned.
          FillFlowContainer flow;

          // A publish time in the future gives a negative span, which the clamp below turns into 0
          // days.
          var timeAgo = DateTimeOffset.Now.Subtract(release.PublishedAt);
          // Shades the date from red for a release published today to sky blue at seven or more
          // days; a release three days old gets the colour 3/7 of the way between the two.
          var dateTimeColour = Interpolation.ValueAt(Math.Clamp(timeAgo.Days, 0, 7), Color4.Red, Color4.DeepSkyBlue, 0, 7);

          RelativeSizeAxes = Axes.X;
          AutoSizeAxes = Axes.Y;
          Direction = FillDirection.Vertical;
          Spacing = new Vector2(0, 5);

          // Stacks the tag row and the date, the body text with carriage returns removed, and a
          // divider coloured by the overlay colour provider, or dark cyan when there is none.
          Children = new Drawable[]
          {
            new FillFlowContainer
            {
              AutoSizeAxes = Axes.Both,
              Anchor = Anchor.CentreLeft,
              Origin = Anchor.CentreLeft,
              Direction = FillDirection.Vertical,
              Spacing = new Vector2(0, 3),
              Children = new Drawable[]
              {
                flow = new FillFlowContainer
                {
                  Anchor = Anchor.Centre,
                  Origin = Anchor.Centre,
                  AutoSizeAxes = Axes.Both,
                  Direction = FillDirection.Horizontal,
                  Spacing = new Vector2(5, 0),
                  Children = new Drawable[]
                  {
                    new OsuSpriteText
                    {
                      Anchor = Anchor.Centre,
                      Origin = Anchor.Centre,
                      Text = release.TagName,
                      Font = OsuFont.GetFont(size: 22, weight: FontWeight.Bold),
                    },
                  },
                },
                new DrawableDate(release.PublishedAt, italic: true)
                {
                  Anchor = Anchor.Centre,
                  Origin = Anchor.Centre,
                  Font = OsuFont.GetFont(size: 16, weight: FontWeight.Bold),
                  Colour = dateTimeColour,
                },
              },
            },
            new Container
            {
              Anchor = Anchor.CentreLeft,
              Origin = Anchor.CentreLeft,
              RelativeSizeAxes = Axes.X,
              AutoSizeAxes = Axes.Y,
              Child = new TextFlowContainer(f => f.Font = OsuFont.GetFont(size: 20, weight: FontWeight.Medium))
              {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Text = release.Body.Replace("\r", string.Empty),
              },
            },
            new Container
            {
              Anchor = Anchor.CentreLeft,
              Origin = Anchor.CentreLeft,
              RelativeSizeAxes = Axes.X,
              AutoSizeAxes = Axes.Y,
              Padding = new MarginPadding { Top = 3 },
              Child = new Box
              {
                Anchor = Anchor.BottomCentre,
                Origin = Anchor.BottomCentre,
                RelativeSizeAxes = Axes.X,
                Width = 0.8f,
                Height = 1,
                EdgeSmoothness = Vector2.One,
                Colour = colourProvider?.Colour3 ?? Color4.DarkCyan,
              },
            },
          };

          // Old releases get no suffix. New shows " (new)" in lime, and Current shows " (current)"
          // in the provider's Colour1, or cyan without a provider.
          if (state != YosoReleaseState.Old)
          {
            flow.Add(new OsuSpriteText
            {
              Anchor = Anchor.Centre,
              Origin = Anchor.Centre,
              Text = $" ({state.ToString().ToLowerInvariant()})",
              Font = OsuFont.GetFont(size: 18, weight: FontWeight.SemiBold),
              Colour = state != YosoReleaseState.Current ? Color4.Lime : colourProvider?.Colour1 ?? Color4.Cyan,
            });
          }
        }
      }
    }

    /// <summary>
    /// Member names are lowercased into the suffix text, so renaming a member changes what is
    /// displayed.
    /// </summary>
    private enum YosoReleaseState
    {
      Current,
      New,
      Old,
    }
  }
}
