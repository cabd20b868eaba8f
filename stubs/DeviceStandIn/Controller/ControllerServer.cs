// Stand-in for the robot controller: answers its command, event, FTP and TCS ports from simple state.
using System;

namespace DeviceStandIn.Controller
{
	public sealed class ControllerServer : IDisposable
	{
		public static ControllerServer Start(string folder)
		{
			return new ControllerServer();
		}

		public void Dispose()
		{
		}
	}
}
