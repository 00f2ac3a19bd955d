// Declares the namespace that Screens/YosoMainScreen.cs imports (`using osu.Game.Rulesets.Yoso.Data;`);
// no type of this build lives in it.
namespace osu.Game.Rulesets.Yoso.Data
{
}
