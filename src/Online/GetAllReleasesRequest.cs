/*
 * Fetches one page of GitHub releases for a fixed repository and deserialises them into records
 * holding tag, body text and publish time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using osu.Framework.IO.Network;

namespace osu.Game.Rulesets.Yoso.Online;

public class GetAllReleasesRequest : JsonWebRequest<List<GitHubRelease>>
{
    /// <summary>
    /// The defaults request page one with ten releases per page.
    /// </summary>
    public GetAllReleasesRequest(int page = 1, int perPage = 10)
        : base($"https://api.github.com/repos/example-user/yoso-version-tracker/releases?per_page={perPage}&page={page}")
    {
    }
}

public class GitHubRelease
{
    [JsonProperty("tag_name")]
    public string TagName { get; set; } = null!;
    
    [JsonProperty("body")]
    public string Body { get; set; } = null!;
    
    [JsonProperty("published_at")]
    public DateTime PublishedAt { get; set; }
}
