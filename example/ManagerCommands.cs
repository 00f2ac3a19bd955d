// The manager screen's commands: opened from the settings section, then its converter wizard and panels, as a user clicks them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Testing;
using osu.Game;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.UserInterfaceV2;
using osu.Game.Overlays.Dialog;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso.Screens;
using osu.Game.Rulesets.Yoso.Screens.Main;
using osu.Game.Rulesets.Yoso.Screens.Main.Converter;
using osu.Game.Rulesets.Yoso.Screens.Main.Panels;
using osu.Game.Rulesets.Yoso.UI;

namespace Yoso.Example
{
    /// <summary>
    /// Each command reaches its controls as a user does, by the button text, label or tooltip shown
    /// on screen; Single throws when no control or more than one control matches, so a changed
    /// caption in the ruleset makes the matching command fail here.
    /// </summary>
    public static class ManagerCommands
    {
        /// <summary>Settings section → "Open Yoso manager"; waits for the manager screen.</summary>
        public static YosoMainScreen OpenManager(HeadlessGameRunner runner)
        {
            // The manager opens only from the settings section, so the section must be shown and
            // loaded before its button can be found.
            var section = SettingsCommand.OpenSection(runner);
            runner.Click(section.ChildrenOfType<SettingsButton>().Single(b => b.Text == "Open Yoso manager"));
            runner.RunUntil(() => runner.ChildrenOfType<YosoMainScreen>().Any(s => s.IsLoaded), description: "the manager screen");
            // Two more frames after IsLoaded give the screen's children time to build before
            // callers search them.
            runner.StepFrames(2);
            return runner.Find<YosoMainScreen>();
        }

        /// <summary>Folder picker → Select, the import checkbox, Start; returns once the finish step shows.</summary>
        public static void Convert(HeadlessGameRunner runner, string folder, bool import)
        {
            var screen = OpenManager(runner);
            // The path control is looked up once and reused; its folder button carries no text, so
            // it is found by its tooltip.
            var path = screen.ChildrenOfType<YosoDirectoryPath>().Single();

            // A null folder skips the picker and keeps whatever path the control already holds.
            if (folder != null)
            {
                runner.Click(path.ChildrenOfType<Drawable>().First(d => d is IHasTooltip t && t.TooltipText == "Select folder with adofai maps"));
                // The selector's current path is set directly instead of walking folder by folder,
                // and Select then takes it.
                runner.Find<OsuDirectorySelector>().CurrentPath.Value = new DirectoryInfo(folder);
                runner.Click(runner.Find<RoundedButton>(b => b.Text == "Select"));
            }

            // One click toggles the checkbox from its current state, so with import false it is
            // clicked once and with import true it is left as it is.
            if (!import)
                runner.Click(screen.ChildrenOfType<SettingsCheckbox>().Single(c => c.LabelText == "Import maps on success"));

            // The first step is taken before Start so that the wait below can tell a fresh first
            // step, shown after an error, from this one.
            var firstStep = screen.ChildrenOfType<PathSelectionState>().Single();
            runner.Click(screen.ChildrenOfType<SettingsButton>().Single(b => b.Text == "Start"));
            // Done at the finish step, or back at a new first step after an error, or still at the first one with an error.
            runner.RunUntil(() => screen.ChildrenOfType<FinishState>().Any(s => s.IsLoaded)
                                  || screen.ChildrenOfType<PathSelectionState>().Any(s => s != firstStep && s.IsLoaded)
                                  || !screen.ChildrenOfType<MapPreparationState>().Any() && ConsoleLines(screen).Any(),
                120000, "the conversion to finish");
            // Twenty more frames let the console and the finish step fill in their texts before
            // they are printed.
            runner.StepFrames(20);

            Console.WriteLine("Console:");
            foreach (var line in ConsoleLines(screen))
                Console.WriteLine($"  {line}");

            // SingleOrDefault is null when the run stopped on an error, so only a finished
            // conversion prints its summary texts.
            var finish = screen.ChildrenOfType<FinishState>().SingleOrDefault();
            if (finish != null)
            {
                Console.WriteLine("Finished:");
                foreach (var text in finish.ChildrenOfType<SpriteText>())
                    Console.WriteLine($"  {text.Text}");
            }
        }

        /// <summary>
        /// One string per text flow of the screen's single console, in tree order; an empty console
        /// yields no lines, which the wait in Convert reads as no error so far.
        /// </summary>
        public static IEnumerable<string> ConsoleLines(Drawable screen)
            => screen.ChildrenOfType<YosoConsole>().Single().ChildrenOfType<TextFlowContainer>().Select(t => t.Text);

        /// <summary>Clicks the maintenance button and confirms the dialog.</summary>
        public static void Delete(HeadlessGameRunner runner, string buttonText)
        {
            var screen = OpenManager(runner);
            // The button is searched within the maintenance panel only, and clicking it opens a
            // confirmation dialog whose dangerous button confirms the deletion.
            runner.Click(screen.ChildrenOfType<YosoMaintenancePanel>().Single().ChildrenOfType<SettingsButton>().Single(b => b.Text == buttonText));
            runner.Click(runner.Find<PopupDialogDangerousButton>());
            // The same button is found again, and the wait ends once it is enabled, which is taken
            // as the deletion being done.
            var button = screen.ChildrenOfType<SettingsButton>().Single(b => b.Text == buttonText);
            runner.RunUntil(() => button.Enabled.Value, description: "the deletion");
        }

        /// <summary>Clicks "Check latest updates" and prints what the changelog panel then shows.</summary>
        public static void Changelog(HeadlessGameRunner runner)
        {
            var panel = OpenManager(runner).ChildrenOfType<YosoChangelogPanel>().Single();
            runner.Click(panel.ChildrenOfType<SettingsButton>().Single(b => b.Text == "Check latest updates"));
            // Either a loaded scroll container or the error text ends the wait, so a failed fetch
            // still reaches the printing below instead of hanging until the timeout.
            runner.RunUntil(() => panel.ChildrenOfType<OsuScrollContainer>().Any(s => s.IsLoaded) || panel.ChildrenOfType<SpriteText>().Any(t => t.Text == "Something went wrong :("),
                20000, "the changelog");
            runner.StepFrames(2);

            // Every sprite text of the panel is printed, whichever of the two outcomes ended the
            // wait.
            foreach (var text in panel.ChildrenOfType<SpriteText>())
                Console.WriteLine($"  {text.Text}");
        }

        /// <summary>Clicks the FAQ button in the settings section, then each link of the manager's links panel.</summary>
        public static void Links(HeadlessGameRunner runner)
        {
            // FAQ lives in the settings section rather than the manager, so it is clicked first;
            // OpenManager then goes through the section again.
            var section = SettingsCommand.OpenSection(runner);
            runner.Click(section.ChildrenOfType<SettingsButton>().Single(b => b.Text == "FAQ"));

            // Every button of the links panel is clicked in tree order.
            foreach (var link in OpenManager(runner).ChildrenOfType<YosoLinksPanel>().Single().ChildrenOfType<SettingsButton>())
                runner.Click(link);

            Console.WriteLine("Opened:");
            // The host keeps the URLs it was asked to open, so this prints the FAQ's link together
            // with those of the links panel.
            foreach (var url in runner.Host.OpenedUrls)
                Console.WriteLine($"  {url}");
        }

        /// <summary>
        /// Reads the library straight from the beatmap manager rather than the screen, so it shows
        /// what a conversion or deletion left behind; a beatmap without a ruleset prints an empty
        /// ruleset ID.
        /// </summary>
        public static void PrintLibrary(OsuGame game)
        {
            var sets = game.BeatmapManager.GetAllUsableBeatmapSets();
            Console.WriteLine($"Library ({sets.Count} sets):");

            foreach (var set in sets)
            {
                Console.WriteLine($"  {set}");
                foreach (var beatmap in set.Beatmaps)
                    Console.WriteLine($"    [{beatmap.DifficultyName}] ruleset {beatmap.Ruleset?.OnlineID}, tags: {beatmap.Metadata.Tags}");
            }
        }
    }
}
