// Stand-in for the robot controller: answers its command, event, FTP and TCS ports from simple state.
using System;
using System.Net;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// The controller on 127.0.0.1: commands on 1402, events on 1403, FTP on 21 over its folder,
	/// the TCS terminal on 10000 and 10100. Discovery (UDP) is not answered: the client drops
	/// replies from its own machine.
	/// </summary>
	public sealed class ControllerServer : IDisposable
	{
		public const string Address = "127.0.0.1";

		private CommandPort commandPort;
		private EventPort eventPort;
		private ControllerFtp ftp;
		private TcsPort tcsPort;

		public ControllerState State { get; private set; }

		/// <summary>The clients connected to the event port.</summary>
		public int EventClientCount => eventPort.ClientCount;

		public static ControllerServer Start(string folder)
		{
			var server = new ControllerServer();
			try
			{
				IPAddress address = IPAddress.Parse(Address);
				server.State = new ControllerState(folder);
				server.commandPort = new CommandPort(server.State, address, 1402);
				server.eventPort = new EventPort(server.State, address, 1403);
				server.ftp = new ControllerFtp(folder, Address, 21);
				server.tcsPort = new TcsPort(server.State, address, 10000, 10100);
			}
			catch
			{
				server.Dispose();
				throw;
			}
			return server;
		}

		public void Dispose()
		{
			tcsPort?.Dispose();
			ftp?.Dispose();
			eventPort?.Dispose();
			commandPort?.Dispose();
			State?.Close();
		}
	}
}
