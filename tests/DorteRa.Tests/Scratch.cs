using System;
using System.IO;

namespace DorteRa.Tests
{
    /// <summary>
    /// Runs each test of a class in a fresh current folder, where the readers write their cache
    /// file. FeedsData is the data file of the listing stub that test.sh started.
    /// </summary>
    public class Scratch : IDisposable
    {
        public static readonly string FeedsData = Environment.GetEnvironmentVariable("FEEDS_DATA");

        readonly string _previous = Environment.CurrentDirectory;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Scratch()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previous;
            Directory.Delete(Folder, true);
        }
    }
}
