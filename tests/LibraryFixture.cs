using System;
using System.IO;
using Xunit;

namespace talnenia.Common.Tests
{
    /// <summary>
    /// Starts the vendor-services stand-in on this machine and points the library at it before
    /// any test touches the library, whose classes read those settings once.
    /// </summary>
    public class LibraryFixture : IDisposable
    {
        public VendorServices.VendorServices Services { get; }
        public string Kept { get; }

        public LibraryFixture()
        {
            Kept = Path.Combine(Path.GetTempPath(), "talnenia-tests-" + Guid.NewGuid().ToString("N"));
            Services = new VendorServices.VendorServices(18000 + new Random().Next(2000), Kept);
            foreach (var setting in Services.Environment())
                Environment.SetEnvironmentVariable(setting.Key, setting.Value);
            Services.Start();
        }

        public void Dispose()
        {
            Services.Stop();
        }
    }

    [CollectionDefinition("Library")]
    public class LibraryCollection : ICollectionFixture<LibraryFixture>
    {
    }
}
