/*
 * Converts a list of Adofai map sets into per-set output files and optionally imports them into
 * the game, while showing progress. CreateTask runs on a background thread and first counts every
 * map. For each set it then parses and converts each map, writes audio, video, helper and .osu
 * files into a temporary folder under outputPath, copies images and builds an archive, recording
 * warnings and errors in a SetConversionResult. Text and bars change only through Schedule, so UI
 * work stays on the update thread. PrepareForTask clears old output before the run, and
 * InvokeCompletion imports the files left in outputPath and records the elapsed time.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.UI;
using osu.Game.Utils;
using osuTK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter
{
    public class ConversionState : DrawableProgressableConverterState<ConversionResult>
    {
        /// <summary>
        /// Folder whose Yoso_Temp subfolder receives all output of a run.
        /// </summary>
        private readonly string path;
        /// <summary>
        /// When true, InvokeCompletion passes the files written directly into outputPath to the
        /// game's import.
        /// </summary>
        private readonly bool autoImport;
        private readonly List<AdofaiMapSet> sets;

        private OsuSpriteText totalProgressText;
        private OsuSpriteText currentMapText;
        private OsuSpriteText currentTaskText;

        private YosoProgressBar mainProgress;
        private YosoProgressBar subProgress;

        /// <summary>
        /// Set in PrepareForTask and read by CreateTask and InvokeCompletion.
        /// </summary>
        private string outputPath;
        /// <summary>
        /// Clock time at PrepareForTask, subtracted in InvokeCompletion to give Result.Duration.
        /// </summary>
        private int startTime;

        [Resolved]
        private OsuGame game { get; set; } = null!;

        /// <summary>
        /// The base constructor calls InitializeResult before these assignments run, so
        /// InitializeResult must not read these fields.
        /// </summary>
        public ConversionState(string path, List<AdofaiMapSet> sets, bool autoImport) 
        {
            this.path = path;
            this.sets = sets;
            this.autoImport = autoImport;
        }

        protected override ConversionResult InitializeResult() => new ConversionResult();

        /// <summary>
        /// Called from the base CreateContent during load, top to bottom: map count text, overall
        /// bar, current map name, per-map bar, current step; the assigned fields are what
        /// setNewProgress and OnCancelClicked update.
        /// </summary>
        protected override Drawable[] CreateProgressableContent() => new Drawable[]
        {
            new Container
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                RelativeSizeAxes = Axes.X,
                Height = 25,
                Child = totalProgressText = new OsuSpriteText
                {
                    Font = OsuFont.GetFont(weight: FontWeight.Medium, size: 25),
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                }
            },
            mainProgress = new YosoProgressBar(),
            new Container
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                RelativeSizeAxes = Axes.X,
                Height = 20,
                Child = currentMapText = new OsuSpriteText
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre
                }
            },
            subProgress = new YosoProgressBar(),
            new Container
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                RelativeSizeAxes = Axes.X,
                Height = 20,
                Child = currentTaskText = new OsuSpriteText
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                }
            }
        };

        /// <summary>
        /// Runs in LoadComplete before the task starts; deleting the old folder keeps files from an
        /// earlier run out of this run's import in InvokeCompletion.
        /// </summary>
        protected override void PrepareForTask()
        {
            startTime = (int)Time.Current;

            outputPath = path + @"/Yoso_Temp";
            if (Directory.Exists(outputPath))
            {
                Directory.Delete(outputPath, true);
            }
        }

        protected override void CreateTask(CancellationToken token, TaskCompletionSource<bool> tcs)
        {
            // All maps are counted before any work, so every progress update already has the final
            // denominator.
            int setCount = sets.Count;
            int totalMapCount = 0;
            foreach (var set in sets)
            {
                totalMapCount += set.Maps.Count;
            }
            // Counts maps before conversion, so maps that later fail still count here.
            Result.TotalMaps = totalMapCount;
            // Running 1-based position across all sets; it is raised before each map's try block,
            // so failed maps still advance the bar.
            int currentMapIndex = 0;

            for (int i = 0; i < setCount; i++)
            {
                if (token.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }

                AdofaiMapSet set = sets[i];
                // The set's directory name names its temp subfolder and its archive and labels the
                // set's progress.
                string folderName = new DirectoryInfo(sets[i].DirectoryPath).Name;

                SetConversionResult setResult = new SetConversionResult()
                {
                    FolderName = folderName
                };

                // Only maps that parsed and converted without throwing are added, and only they
                // get output files below.
                List<(LegacyDataCollection legacy, AdofaiFile adofai)> beatmaps = new();

                for (int j = 0; j < set.Maps.Count; j++)
                {
                    if (token.IsCancellationRequested)
                    {
                        tcs.SetCanceled();
                        return;
                    }

                    currentMapIndex++;
                    var map = set.Maps[j];
                    string mapName = new FileInfo(map.FilePath).Name;
                    try
                    {
                        if (token.IsCancellationRequested)
                        {
                            tcs.SetCanceled();
                            return;
                        }

                        string location = $"{folderName}/{mapName}";
                        // The scheduled updates run later, so they take the index as it is now.
                        int mapIndex = currentMapIndex;
                        Schedule(() =>
                        {
                            setNewProgress(location, "Parsing .adofai file", totalMapCount, mapIndex, 2, 1);
                        });

                        AdofaiFile adofai = YosoConversionExtensions.ReadFromFile(map.FilePath);
                        adofai.Name = mapName;
                        adofai.Hash = map.Hash;

                        if (token.IsCancellationRequested)
                        {
                            tcs.SetCanceled();
                            return;
                        }

                        Schedule(() =>
                        {
                            setNewProgress(location, "Converting", totalMapCount, mapIndex, 2, 2);
                        });
                        // Example: in a set whose second map throws while converting, that map
                        // gets one entry in Errors and only the other maps are written out.
                        var legacy = YosoConversionExtensions.Convert(adofai, set.DirectoryPath);
                        beatmaps.Add((legacy, adofai));
                    }
                    catch (Exception ex)
                    {
                        // Each entry has the form "file name: message", and the loop moves on to
                        // the set's next map.
                        setResult.Errors.Add(mapName + ": " + ex.Message);
                    }
                }

                // A set with no converted maps gets only its result entry, with no temp folder or
                // archive.
                if (!beatmaps.Any())
                {
                    Result.Sets.Add(setResult);
                    continue;
                }

                // Exceptions from here to the archive step are not caught per set, so they fault
                // the whole task, which the base class then handles like a cancel.
                string tempOutput = $@"{outputPath}/{folderName}";
                // After the inner loop this equals the count of maps seen so far, e.g. 3 of 5
                // after a first set of 3 maps; it is copied for the scheduled lambdas.
                int setMapIndex = currentMapIndex;
                Schedule(() => setNewProgress(folderName, "Creating output directory", totalMapCount, setMapIndex, 2, 2));
                Directory.CreateDirectory(tempOutput);

                Schedule(() => setNewProgress(folderName, "Copying media", totalMapCount, setMapIndex, 2, 2));
                List<string> backgroundNames = new List<string>();
                List<StoryboardSprite> storyboardSprites = new();

                // The first converted map of the set is passed to every CreateOsuFile call for
                // that set.
                AdofaiFile adofaiFirst = beatmaps.First().adofai;

                // Each converted map gets its own song, video, helper and .osu files; non-empty
                // warnings from the copy steps go into the set's Warnings.
                foreach (var map in beatmaps)
                {
                    LegacyDataCollection legacy = map.legacy;
                    AdofaiFile adofai = map.adofai;

                    if (token.IsCancellationRequested)
                    {
                        tcs.SetCanceled();
                        return;
                    }

                    (string audioFileName, string warning) = YosoConversionExtensions.CreateSongFile(adofai, set.DirectoryPath, tempOutput);
                    if (!string.IsNullOrEmpty(warning))
                        setResult.Warnings.Add(warning);

                    (string videoFileName, string videoWarning) = YosoConversionExtensions.CopyVideo(adofai, set.DirectoryPath, tempOutput);
                    if (!string.IsNullOrEmpty(videoWarning))
                        setResult.Warnings.Add(videoWarning);

                    YosoConversionExtensions.CreateHelperFile(legacy, adofai, videoFileName, tempOutput);
                    YosoConversionExtensions.CreateOsuFile(adofai, legacy, folderName, tempOutput, audioFileName, !string.IsNullOrEmpty(videoFileName), adofai.Hash, adofaiFirst);

                    // Image names are gathered across all maps, so backgrounds and sprites are
                    // copied once per set, after the loop.
                    backgroundNames.AddRange(legacy.Helper.StoryboardBackgrounds.Select(sb => sb.Name));
                    storyboardSprites.AddRange(legacy.Helper.StoryboardSprites);
                }

                if (token.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }

                // Names returned by both copy helpers are reported together as missing images.
                List<string> missingImages = YosoConversionExtensions.CopyBackgrounds(backgroundNames, set.DirectoryPath, tempOutput).ToList();
                if (token.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }
                missingImages.AddRange(YosoConversionExtensions.CopySprites(storyboardSprites, set.DirectoryPath, tempOutput));
                if (missingImages.Any())
                {
                    string imageNames = string.Empty;

                    foreach (string image in missingImages)
                    {
                        imageNames += image + ", ";
                    }
                    // Drops the trailing ", ", e.g. ["a.png", "b.png"] gives "a.png, b.png"; this
                    // only runs for a non-empty list, so at least two characters exist.
                    imageNames = imageNames[..^2];

                    setResult.Warnings.Add("Missing images: " + imageNames + ".");
                }

                if (token.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }

                Schedule(() => setNewProgress(folderName, "Creating archive", totalMapCount, setMapIndex, 2, 2));
                // The set's result is added only after its archive call returns, so a cancel
                // between these steps leaves the set out of Result.Sets.
                YosoConversionExtensions.CreateArchive(folderName, outputPath, tempOutput);

                Result.Sets.Add(setResult);
            }
        }

        /// <summary>
        /// Runs on the update thread through Schedule. Example: 5 maps in all, map 4 in its
        /// converting step gives "4/5", main bar 0.8 and sub bar 2/2 = 1.
        /// </summary>
        private void setNewProgress(string mapName, string currentTask, int totalMaps, int currentMapIndex, int totalTasks, int currentTaskIndex)
        {
            // Scheduled updates can still arrive after a cancel; returning here keeps them from
            // overwriting the cleared task text.
            if (CancellationToken.IsCancellationRequested)
                return;

            totalProgressText.Text = $"{currentMapIndex}/{totalMaps}";
            currentMapText.Text = mapName;

            currentTaskText.Text = currentTask;
            mainProgress.Progress = (float)currentMapIndex / totalMaps;
            subProgress.Progress = (float)currentTaskIndex / totalTasks;
        }

        /// <summary>
        /// Runs on the update thread, and only when the task was not cancelled or faulted.
        /// </summary>
        protected override void InvokeCompletion()
        {
            // Directory.GetFiles lists only files directly in outputPath, not files in the per-set
            // temp subfolders.
            if (autoImport && Directory.Exists(outputPath))
            {
                string[] paths = Directory.GetFiles(outputPath);

                if (paths.Any())
                    game.Import(paths.ToArray());
            }

            // Set before base.InvokeCompletion, so OnCompletion receives the final duration.
            Result.Duration = (int)Time.Current - startTime;
            base.InvokeCompletion();
        }

        /// <summary>
        /// Runs after the base class has disabled the button and cancelled the token; later updates
        /// skip through the check in setNewProgress.
        /// </summary>
        protected override void OnCancelClicked()
        {
            currentTaskText.Text = string.Empty;

            mainProgress.State = ProgressBarState.Cancelling;
            subProgress.State = ProgressBarState.Cancelling;
        }
    }

    /// <summary>
    /// Results for one set; CreateTask fills Warnings and Errors, and HasErrors and HasWarnings
    /// test them.
    /// </summary>
    public class SetConversionResult
    {
        public string FolderName { get; set; }
        public readonly List<string> Warnings = new();
        public readonly List<string> Errors = new();

        public bool HasErrors => Errors.Any();
        public bool HasWarnings => Warnings.Any();
    }

    /// <summary>
    /// Totals for a whole run, handed to OnCompletion.
    /// </summary>
    public class ConversionResult
    {
        /// <summary>
        /// Elapsed clock time between PrepareForTask and completion.
        /// </summary>
        public int Duration { get; set; }

        public readonly List<SetConversionResult> Sets = new();

        /// <summary>
        /// Recomputed on each read by summing Errors across all sets, e.g. sets with 2 and 1 errors
        /// give 3.
        /// </summary>
        public int TotalErrors
        {
            get
            {
                int output = 0;
                foreach (var set in Sets)
                {
                    output += set.Errors.Count;
                }
                return output;
            }
        }

        public int TotalWarnings 
        {
            get
            {
                int output = 0;
                foreach (var set in Sets)
                {
                    output += set.Warnings.Count;
                }
                return output;
            }
        }

        /// <summary>
        /// Set once, before conversion, to the count of maps in every set, including maps that
        /// later fail.
        /// </summary>
        public int TotalMaps { get; set; }

        public bool HasErrors => TotalErrors > 0;
        public bool HasWarnings => TotalWarnings > 0;
    }
}
