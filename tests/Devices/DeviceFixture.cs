using System;
using System.IO;
using DeviceStandIn;
using Xunit;

namespace Ralvenia.Tests.Devices
{
    // One stand-in controller and vision server for every test that talks to a device.
    public sealed class DeviceFixture : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "RalveniaDevices-" + Guid.NewGuid().ToString("N"));
        public StandInDevices Devices { get; }

        public DeviceFixture()
        {
            Devices = StandInDevices.Start(Folder);
        }

        public void Dispose()
        {
            // Devices stop before the folder is deleted, so they no longer use it.
            Devices.Dispose();
            // A file still held open only leaves the folder behind; cleanup never fails the run.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Devices")]
    public sealed class DeviceCollection : ICollectionFixture<DeviceFixture>
    {
    }
}
