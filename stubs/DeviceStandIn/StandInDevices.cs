// Stand-in for the robot controller and the vision server: holds both while they run.
using System;
using System.IO;
using DeviceStandIn.Controller;
using DeviceStandIn.Vision;

namespace DeviceStandIn
{
	public sealed class StandInDevices : IDisposable
	{
		public ControllerServer Controller { get; private set; }
		public VisionServer Vision { get; private set; }

		public static StandInDevices Start(string folder)
		{
			Directory.CreateDirectory(folder);
			StandInDevices devices = new StandInDevices();
			devices.Controller = ControllerServer.Start(Path.Combine(folder, "controller"));
			devices.Vision = VisionServer.Start(Path.Combine(folder, "vision"));
			return devices;
		}

		public void Dispose()
		{
			Vision?.Dispose();
			Controller?.Dispose();
		}
	}
}
