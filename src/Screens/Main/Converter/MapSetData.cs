/*
 * Plain data produced by the scan: one record per found file with its path and hash, grouped under
 * the folder the files came from.
 */
using System.Collections.Generic;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter;

public class AdofaiFileData
{
    public string FilePath { get; private set; }
    public string Hash { get; private set; }

    public AdofaiFileData(string filePath, string hash)
    {
        FilePath = filePath;
        Hash = hash;
    }
}

public class AdofaiMapSet
{
    public string DirectoryPath { get; set; } = null!;
    /// <summary>
    /// Readonly reference, so the list is filled in place rather than replaced.
    /// </summary>
    public readonly List<AdofaiFileData> Maps = new();
}
