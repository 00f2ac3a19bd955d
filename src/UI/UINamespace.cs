// Declares the namespace while every file of UI/ still waits in the csproj's temporary exclusion
// list, so that `using osu.Game.Rulesets.Yoso.UI;` (Beatmaps/Legacy/PositionTransform.cs) resolves.
// It can go once a UI file joins the build.
namespace osu.Game.Rulesets.Yoso.UI
{
}
