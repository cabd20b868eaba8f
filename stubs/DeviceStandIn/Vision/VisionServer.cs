// Stand-in for the vision server: answers its command port from simple state.
using System;

namespace DeviceStandIn.Vision
{
	public sealed class VisionServer : IDisposable
	{
		public static VisionServer Start(string folder)
		{
			return new VisionServer();
		}

		public void Dispose()
		{
		}
	}
}
