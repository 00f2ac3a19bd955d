// Stand-in for the osu! framework: audio samples; headless, nothing is heard.
using System.Collections.Concurrent;

namespace osu.Framework.Audio.Sample
{
    public class Sample
    {
        public string Name { get; }

        /// <summary>How often <see cref="Play"/> was called.</summary>
        public int PlayCount { get; private set; }

        public Sample(string name)
        {
            Name = name;
        }

        /// <summary>Headless: only counts.</summary>
        public virtual void Play() => PlayCount++;
    }

    public interface ISampleStore
    {
        Sample Get(string name);
    }

    /// <summary>Hands back one silent <see cref="Sample"/> per name.</summary>
    public class SampleStore : ISampleStore
    {
        private readonly ConcurrentDictionary<string, Sample> samples = new ConcurrentDictionary<string, Sample>();

        public Sample Get(string name) => name == null ? null : samples.GetOrAdd(name, n => new Sample(n));
    }
}
