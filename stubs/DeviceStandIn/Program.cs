// Stand-in for the robot controller and the vision server: starts both over a folder and runs until Enter.
using System;
using System.IO;

namespace DeviceStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "DeviceStandIn");
			using (StandInDevices devices = StandInDevices.Start(folder))
			{
				Console.WriteLine("Controller stand-in on 127.0.0.1, vision server stand-in on 127.0.0.2, files in " + folder);
				Console.WriteLine("Press Enter to stop.");
				Console.ReadLine();
			}
		}
	}
}
