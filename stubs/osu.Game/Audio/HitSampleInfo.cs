// Stand-in for the osu! game: which sample a hit object plays.
namespace osu.Game.Audio
{
    public class HitSampleInfo
    {
        public readonly string Name;
        public readonly string Bank;
        public readonly int Volume;

        public HitSampleInfo(string name, string bank = "normal", int volume = 100)
        {
            Name = name;
            Bank = bank;
            Volume = volume;
        }
    }
}
