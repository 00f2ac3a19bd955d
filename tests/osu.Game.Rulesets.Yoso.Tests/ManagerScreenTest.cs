/*
 * Drives the Yoso manager screen in a headless game, through ManagerCommands and direct clicks,
 * then checks the screen stack, the beatmap library, the screen's console lines and which drawable
 * states remain. Conversion tests build their input with makeLevels, which writes a throwaway
 * folder under the system temp path. That folder holds one subfolder with two valid levels and
 * their song file, and one subfolder with a truncated level; level fills in each level's JSON.
 * Each test starts its own HeadlessGame and disposes it through using.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;
using osu.Framework.Testing;
using osu.Game.Graphics.UserInterfaceV2;
using osu.Game.Overlays.Dialog;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso.Screens;
using osu.Game.Rulesets.Yoso.Screens.Main;
using osu.Game.Rulesets.Yoso.Screens.Main.Converter;
using osu.Game.Rulesets.Yoso.Screens.Main.Panels;
using osu.Game.Screens.Menu;
using Xunit;
using Yoso.Example;

namespace osu.Game.Rulesets.Yoso.Tests
{
    public class ManagerScreenTest
    {
        /// <summary>
        /// Builds one .adofai level as JSON. Only the path and song title vary; everything else is
        /// fixed, including songFilename song.ogg, which makeLevels writes beside the good levels.
        /// In the $$ raw string single braces are literal and only {{...}} interpolates.
        /// </summary>
        private static string level(string path, string song) => $$"""
            { "pathData": "{{path}}", "settings": { "version": 12, "bpm": 120, "offset": 0, "songFilename": "song.ogg", "song": "{{song}}", "artist": "A", "author": "B", "zoom": 100, "position": [0, 0] }, "actions": [], "decorations": [] }
            """;

        /// <summary>A folder of level folders: one with two levels, one whose level is broken.</summary>
        private static string makeLevels()
        {
            // A fresh GUID in the folder name keeps repeated runs from writing into the same
            // folder.
            string root = Path.Combine(Path.GetTempPath(), "yoso-levels-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "good"));
            Directory.CreateDirectory(Path.Combine(root, "broken"));
            File.WriteAllText(Path.Combine(root, "good", "easy.adofai"), level("RRRR", "Song"));
            File.WriteAllText(Path.Combine(root, "good", "hard.adofai"), level("RURDRR", "Song"));
            // The file name matches songFilename in level, so both good levels point at this one
            // file.
            File.WriteAllBytes(Path.Combine(root, "good", "song.ogg"), new byte[] { 1, 2, 3 });
            // The JSON is cut off after its first key, so parsing this level fails and the wizard
            // reports it while still converting the good folder.
            File.WriteAllText(Path.Combine(root, "broken", "broken.adofai"), "{ \"pathData\": ");
            return root;
        }

        [Fact]
        public void SettingsButtonOpensTheManagerOnlyFromTheMainMenu()
        {
            using var game = new HeadlessGame();
            ManagerCommands.OpenManager(game.Runner);

            Assert.IsType<YosoMainScreen>(game.Game.ScreenStack.CurrentScreen);
            // After opening, the settings overlay is not left visible over the manager.
            Assert.False(game.Game.SettingsOverlay.State.Value == osu.Framework.Graphics.Containers.Visibility.Visible);

            // From the manager screen itself the button does nothing.
            game.Game.SettingsOverlay.Show();
            game.Runner.Click(game.Runner.Find<SettingsButton>(b => b.Text == "Open Yoso manager"));
            // ChildrenOfType searches the whole game tree, so a second pushed manager would show
            // up here as a second match.
            Assert.Single(game.Runner.ChildrenOfType<YosoMainScreen>());
        }

        [Fact]
        public void WizardConvertsAndImportsEachGoodFolderAndReportsTheBrokenLevel()
        {
            string levels = makeLevels();
            using var game = new HeadlessGame();

            // Runs the whole wizard on the temp folder: the good folder should become one beatmap
            // set, and the broken level should only produce console errors.
            ManagerCommands.Convert(game.Runner, levels, true);

            var set = Assert.Single(game.Game.BeatmapManager.GetAllUsableBeatmapSets());
            // Difficulty names are the level file names, so the two levels of one folder become
            // two difficulties of a single set. OrderBy keeps the check independent of import
            // order.
            Assert.Equal(new[] { "easy.adofai", "hard.adofai" }, set.Beatmaps.Select(b => b.DifficultyName).OrderBy(n => n));
            Assert.All(set.Beatmaps, b => Assert.Equal(YosoRuleset.ID, b.Ruleset.OnlineID));
            // This tag is what sets current conversions apart from older ones when
            // UnsupportedDeletionKeepsCurrentConversionsAndCancelDeletesNothing deletes
            // unsupported maps.
            Assert.All(set.Beatmaps, b => Assert.Contains(YosoRuleset.SUPPORTED_CONVERTER_VERSION, b.Metadata.Tags));

            var screen = game.Runner.Find<YosoMainScreen>();
            var console = ManagerCommands.ConsoleLines(screen).ToList();
            Assert.Contains("Errors:", console);
            // StartsWith with ordinal comparison, because the line may carry more detail after the
            // fixed message.
            Assert.Contains(console, l => l.StartsWith("broken.adofai: Can't parse .adofai file.", StringComparison.Ordinal));
            // The finish step counts exactly the one broken level.
            Assert.Contains(screen.ChildrenOfType<FinishState>().Single().ChildrenOfType<SpriteText>(), t => t.Text == "Errors: 1");
            // The steps before it have faded out and are gone.
            Assert.IsType<FinishState>(Assert.Single(screen.ChildrenOfType<DrawableConverterState>()));

            // The same good folder again: everything in it is already in the library.
            Directory.Delete(Path.Combine(levels, "broken"), true);
            // Leaving the manager and letting two frames pass finishes the screen transition, so
            // the next Convert works on a fresh manager, which Find then locates.
            game.Game.ScreenStack.CurrentScreen.Exit();
            game.Runner.StepFrames(2);
            ManagerCommands.Convert(game.Runner, levels, true);
            // With the broken folder gone and the good levels already imported, nothing is left to
            // convert.
            Assert.Contains("Can't find any new maps.", ManagerCommands.ConsoleLines(game.Runner.Find<YosoMainScreen>()));
            // Still one set: the second run imports no duplicate.
            Assert.Single(game.Game.BeatmapManager.GetAllUsableBeatmapSets());
        }

        [Fact]
        public void EmptyPathIsReported()
        {
            using var game = new HeadlessGame();
            // Select, pressed before any folder is picked, leaves none chosen.
            var screen = ManagerCommands.OpenManager(game.Runner);
            // The folder picker button is located by its tooltip text.
            game.Runner.Click(screen.ChildrenOfType<Drawable>().First(d => d is IHasTooltip t && t.TooltipText == "Select folder with adofai maps"));
            game.Runner.Click(game.Runner.Find<RoundedButton>(b => b.Text == "Select"));
            // The path is null, so the only console line is the empty-path message. Comparing the
            // whole sequence also shows that nothing else was logged.
            ManagerCommands.Convert(game.Runner, null, true);

            Assert.Equal(new[] { "Path is not defined." }, ManagerCommands.ConsoleLines(screen));
        }

        [Fact]
        public void ConversionThatFailsGoesBackToTheFirstStep()
        {
            // The converter's output folder can't be made where a file has its name.
            string levels = makeLevels();
            File.WriteAllText(Path.Combine(levels, "Yoso_Temp"), "");
            using var game = new HeadlessGame();
            ManagerCommands.Convert(game.Runner, levels, true);

            var screen = game.Runner.Find<YosoMainScreen>();
            // There is no finish step and no import: the failed conversion sends the wizard back
            // to its start instead of completing.
            Assert.Empty(screen.ChildrenOfType<FinishState>());
            Assert.Empty(game.Game.BeatmapManager.GetAllUsableBeatmapSets());
        }

        [Fact]
        public void ScreenRefusesToExitWhileConverting()
        {
            using var game = new HeadlessGame();
            var runner = game.Runner;
            var screen = ManagerCommands.OpenManager(runner);
            var path = screen.ChildrenOfType<YosoDirectoryPath>().Single();
            // Setting the bound path directly skips the folder dialog.
            path.Path.Value = makeLevels();

            runner.Click(screen.ChildrenOfType<SettingsButton>().Single(b => b.Text == "Start"));
            // Waits until the wizard reaches map preparation, so the Exit below arrives while a
            // conversion is running.
            runner.RunUntil(() => screen.ChildrenOfType<MapPreparationState>().Any(s => s.IsLoaded));
            screen.Exit();

            // The exit is refused: the manager stays on top and explains why in its console.
            Assert.Same(screen, game.Game.ScreenStack.CurrentScreen);
            Assert.Contains("Please cancel conversion or wait until completion!", ManagerCommands.ConsoleLines(screen));

            // Once the wizard has finished, the screen leaves for the main menu.
            runner.RunUntil(() => screen.ChildrenOfType<FinishState>().Any(s => s.IsLoaded), 60000);
            // The same Exit now succeeds. Two frames let the screen stack finish the transition
            // before the check.
            screen.Exit();
            runner.StepFrames(2);
            // The screen under the manager is the main menu.
            Assert.IsType<MainMenu>(game.Game.ScreenStack.CurrentScreen);
        }

        [Fact]
        public void UnsupportedDeletionKeepsCurrentConversionsAndCancelDeletesNothing()
        {
            string levels = makeLevels();
            using var game = new HeadlessGame();
            // Imports the current conversion of the good folder: one set whose tags include the
            // supported converter version.
            ManagerCommands.Convert(game.Runner, levels, true);

            // A set converted by an older converter: its tags lack the supported version.
            string old = Path.Combine(Path.GetTempPath(), "yoso-old-" + Guid.NewGuid().ToString("N") + ".osz");
            // A zip holding a single .osu entry, with Mode set to this ruleset, is enough for
            // Import to add a second set, as the count below confirms.
            using (var zip = System.IO.Compression.ZipFile.Open(old, System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("old.osu").Open()))
                writer.Write($"osu file format v14\n\n[General]\nMode: {YosoRuleset.ID}\n\n[Metadata]\nTitle:Old\nArtist:A\nVersion:old\nTags: old, 0123, converter-0\n");
            game.Game.Import(old);
            Assert.Equal(2, game.Game.BeatmapManager.GetAllUsableBeatmapSets().Count);

            var screen = game.Runner.Find<YosoMainScreen>();
            var button = screen.ChildrenOfType<YosoMaintenancePanel>().Single().ChildrenOfType<SettingsButton>().Single(b => b.Text == "Delete unsupported maps");
            var deleteAll = screen.ChildrenOfType<YosoMaintenancePanel>().Single().ChildrenOfType<SettingsButton>().Single(b => b.Text == "Delete all converted maps");
            // Both maintenance buttons are laid out at one shared, non-zero width.
            Assert.Equal(button.DrawWidth, deleteAll.DrawWidth);
            Assert.True(deleteAll.DrawWidth > 0);

            game.Runner.Click(button);
            // Cancel in the confirmation dialog. Five frames give any deletion time to happen
            // before the sets are counted.
            game.Runner.Click(game.Runner.Find<PopupDialogCancelButton>());
            game.Runner.StepFrames(5);
            Assert.Equal(2, game.Game.BeatmapManager.GetAllUsableBeatmapSets().Count);

            game.Runner.Click(button);
            // Confirming deletes only the set without the supported tag. RunUntil waits for the
            // library to drop to one set.
            game.Runner.Click(game.Runner.Find<PopupDialogDangerousButton>());
            game.Runner.RunUntil(() => game.Game.BeatmapManager.GetAllUsableBeatmapSets().Count == 1);
            // The survivor is the converted set, whose title came from the song field that level
            // writes.
            Assert.Equal("Song", game.Game.BeatmapManager.GetAllUsableBeatmapSets().Single().Beatmaps[0].Metadata.Title);
        }

        [Fact]
        public void InfoShowsTheVersionsAndLinksOpenTheirUrls()
        {
            using var game = new HeadlessGame();
            // The host records every URL it is asked to open, and Assert.Equal checks all four in
            // order.
            ManagerCommands.Links(game.Runner);

            Assert.Equal(new[] { "https://support.example/posts/planets-faq", "https://links.example/patreon", "https://links.example/boosty", "https://tracker.example/issues" },
                game.Runner.Host.OpenedUrls);

            var info = game.Runner.Find<YosoInfoPanel>().ChildrenOfType<SpriteText>().Select(t => t.Text).ToList();
            // The info panel shows both version constants.
            Assert.Contains($"Ruleset version: {YosoRuleset.RULESET_VERSION}", info);
            Assert.Contains($"Converter version: {YosoRuleset.SUPPORTED_CONVERTER_VERSION}", info);
        }

        [Theory]
        [InlineData(200)]
        [InlineData(500)]
        public void ChangelogListsReleasesOrShowsTheFailure(int status)
        {
            // A local HTTP listener answers the changelog request.
            using var listener = new HttpListener();
            // The port is drawn from 5200 to 5899, so tests running at the same time are unlikely
            // to pick the same one.
            int port = 5200 + Random.Shared.Next(700);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The background task answers exactly one request with the given status and a JSON
            // array of two releases: 2.0.0 and the current ruleset version. The same body is sent
            // for 500, so the failure case rests on the status alone.
            _ = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = status;
                byte[] body = Encoding.UTF8.GetBytes($$"""
                    [ { "tag_name": "2.0.0", "body": "Next", "published_at": "2026-12-01T00:00:00Z" },
                      { "tag_name": "{{YosoRuleset.RULESET_VERSION}}", "body": "This one", "published_at": "2026-11-01T00:00:00Z" } ]
                    """);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            });

            // The listener's root goes into STUB_WEB_ROOT before the game is created, so the value
            // is already set while the game starts.
            Environment.SetEnvironmentVariable("STUB_WEB_ROOT", $"http://127.0.0.1:{port}");
            using var game = new HeadlessGame();
            var panel = ManagerCommands.OpenManager(game.Runner).ChildrenOfType<YosoChangelogPanel>().Single();
            ManagerCommands.Changelog(game.Runner);

            // Trim lets the checks ignore spaces around label texts.
            var texts = panel.ChildrenOfType<SpriteText>().Select(t => t.Text.Trim()).ToList();

            if (status == 200)
            {
                // Each release tag is followed by its marker: a release newer than the ruleset
                // shows (new), and the one equal to RULESET_VERSION shows (current).
                Assert.Equal(new[] { "2.0.0", "(new)" }, texts.SkipWhile(t => t != "2.0.0").Take(2));
                Assert.Equal(new[] { YosoRuleset.RULESET_VERSION, "(current)" }, texts.SkipWhile(t => t != YosoRuleset.RULESET_VERSION).Take(2));
            }
            else
                Assert.Contains("Something went wrong :(", texts);
        }
    }
}
