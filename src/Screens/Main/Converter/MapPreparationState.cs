/*
 * Scans the subfolders of a chosen folder for .adofai files and collects them into map sets, each
 * file paired with its MD5 hash. With auto-import on, a file is skipped if some tag on installed
 * beatmaps of this ruleset already holds both its hash and the supported converter version; a file
 * whose contents repeat one found earlier in the same scan is skipped too. Progress goes to the
 * bar through Schedule. Any exception is kept as a message, which InvokeCompletion passes to
 * NewError in place of normal completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Game.Beatmaps;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.UI;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter;

public partial class MapPreparationState : DrawableProgressableConverterState<List<AdofaiMapSet>>
{
    /// <summary>
    /// Receives the exception message when the scan fails.
    /// </summary>
    public Action<string>? NewError;
    
    /// <summary>
    /// Dereferenced only in the auto-import branch.
    /// </summary>
    [Resolved]
    private BeatmapManager? beatmaps { get; set; }

    private readonly string path;
    private readonly bool autoImport;
    
    private YosoProgressBar progressBar = null!;

    /// <summary>
    /// Set in CreateTask's catch block and read by InvokeCompletion.
    /// </summary>
    private string? error;

    public MapPreparationState(string path, bool autoImport)
    {
        this.path = path;
        this.autoImport = autoImport;
    }

    protected override List<AdofaiMapSet> InitializeResult() => new();

    protected override Drawable[] CreateProgressableContent() => new Drawable[]
    {
        new OsuSpriteText
        {
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Font = OsuFont.GetFont(size: 40, weight: FontWeight.SemiBold),
            Text = "Searching for maps to import..."
        },
        progressBar = new YosoProgressBar()
    };

    protected override void CreateTask(CancellationToken token, TaskCompletionSource<bool> tcs)
    {
        try
        {
            // Only direct subfolders are scanned; files lying in the chosen folder itself are
            // never considered.
            var directories = Directory.GetDirectories(path).ToList();

            if (autoImport)
            {
                // Gathers the tags of every beatmap in installed sets whose first beatmap uses
                // this ruleset; these are searched for existing hash and version markers.
                var tags = new List<string>();
                foreach (var beatmapSetInfo in beatmaps!.GetAllUsableBeatmapSets().Where(b => b.Beatmaps.FirstOrDefault()?.Ruleset.OnlineID == YosoRuleset.ID))
                {
                    tags.AddRange(beatmapSetInfo.Beatmaps.Select(m => m.Metadata.Tags));
                }

                for (int i = 0; i < directories.Count; i++)
                {
                    // On cancellation the completion source is cancelled and the loop stops; sets
                    // added so far stay in Result.
                    if (token.IsCancellationRequested)
                    {
                        tcs.SetCanceled();
                        break;
                    }

                    // Progress is the fraction of folders already started, so with 4 folders it
                    // goes 0, 0.25, 0.5, 0.75 and never reaches 1 inside this loop.
                    float progress = (float)i / directories.Count;
                    // A fresh local per iteration gives each scheduled call its own value, and
                    // Schedule runs the bar update on the drawable's update thread.
                    Schedule(() => setProgress(progress));

                    var directory = directories[i];

                    // A folder with no files and exactly one subfolder is treated as a wrapper,
                    // and the search moves one level down into that subfolder.
                    if (Directory.GetFiles(directory).Any() == false && Directory.GetDirectories(directory).Length == 1)
                        directory = Directory.GetDirectories(directory)[0];

                    var adofaiFiles = getAdofaiFiles(directory);
                    
                    if (adofaiFiles.Any())
                    {
                        var convertableFiles = new List<string>();
                        foreach (var adofaiFile in adofaiFiles)
                        {
                            string hash = createHashFromFile(adofaiFile);
                            
                            // Adding the tag at once also causes a later file with identical
                            // contents in this scan to be skipped.
                            if (alreadyConverted(tags, hash) == false)
                            {
                                // Tag format is "hash, version", which alreadyConverted matches by
                                // substring.
                                tags.Add($"{hash}, {YosoRuleset.SUPPORTED_CONVERTER_VERSION}");
                                convertableFiles.Add(adofaiFile);
                            }
                        }

                        // A folder whose files were all converted before adds no set.
                        if (convertableFiles.Any())
                        {
                            var set = new AdofaiMapSet
                            {
                                DirectoryPath = directory,
                            };
                                
                            set.Maps.AddRange(convertableFiles.Select(af => new AdofaiFileData(af, createHashFromFile(af))));
                                
                            Result.Add(set);
                        }
                    }
                }
            }
            else
            {
                // Without auto-import every file found is kept, with no check against installed
                // beatmaps.
                for (int i = 0; i < directories.Count; i++)
                {
                    if (token.IsCancellationRequested)
                    {
                        tcs.SetCanceled();
                        break;
                    }

                    float progress = (float)i / directories.Count;
                    Schedule(() => setProgress(progress));
                    
                    var directory = directories[i];

                    if (Directory.GetFiles(directory).Any() == false && Directory.GetDirectories(directory).Length == 1)
                        directory = Directory.GetDirectories(directory)[0];

                    var adofaiFiles = getAdofaiFiles(directory);
                    
                    if (adofaiFiles.Any())
                    {
                        var set = new AdofaiMapSet
                        {
                            DirectoryPath = directory,
                        };
                            
                        set.Maps.AddRange(adofaiFiles.Select(af => new AdofaiFileData(af, createHashFromFile(af))));
                        
                        Result.Add(set);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is kept; sets added before the failure remain in Result.
            error = e.Message;
        }
    }

    private void setProgress(float progress)
    {
        progressBar.Progress = progress;
    }

    protected override void InvokeCompletion()
    {
        // A stored error takes the place of the base completion, which is then never invoked.
        if (string.IsNullOrEmpty(error) == false)
            NewError?.Invoke(error);
        else
        {
            base.InvokeCompletion();
        }
    }

    private static string createHashFromFile(string filePath)
    {
        // The hash is the file's MD5 digest as 32 lowercase hex characters without separators.
        using var md5 = MD5.Create();
        using var stream = File.OpenRead(filePath);
        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
    }

    private static List<string> getAdofaiFiles(string directory)
    {
        // Matches any path containing ".adofai" anywhere, so a name like "x.adofai.bak" is
        // included as well.
        var adofaiFiles = Directory.GetFiles(directory).Where(f => f.Contains(".adofai")).ToList();

        // Sorting puts main or level files first in the set's map list.
        adofaiFiles.Sort(new AdofaiFilenameComparer());

        return adofaiFiles;
    }
    
    /// <summary>
    /// The hash and the supported version must both appear in the same tag, so a file tagged only
    /// with another converter version is kept again.
    /// </summary>
    private static bool alreadyConverted(List<string> tags, string hash)
    {
        foreach (var tag in tags)
        {
            if (tag.Contains(hash) && tag.Contains(YosoRuleset.SUPPORTED_CONVERTER_VERSION))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Priority 0 for paths containing main.adofai or level.adofai, 1 for null or ordinary names, 2
    /// for names containing backup; lower sorts first, and ties have no guaranteed order because
    /// List.Sort is unstable.
    /// </summary>
    private class AdofaiFilenameComparer : Comparer<string>
    {
        public override int Compare(string? x, string? y) => getPriority(x).CompareTo(getPriority(y));

        private static int getPriority(string? fileName)
        {
            if (fileName == null)
                return 1;

            // This check runs before the backup check, so "main.adofai.backup" still gets priority
            // 0.
            if (fileName.Contains("main.adofai") || fileName.Contains("level.adofai"))
                return 0;
            
            if (fileName.Contains("backup"))
                return 2;

            return 1;
        }
    }
}
