// Stand-in for the robot controller: its TCS terminal, commands on TCP 10000 (a reply line each) and status lines on TCP 10100.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// Answers the terminal commands TCSManager offers from the controller's state: "0" and the
	/// values on success, the negative code on an error, and "-2805" for a command it does not
	/// know. Power changes and program output go to every status client as lines.
	/// </summary>
	public sealed class TcsPort : IDisposable
	{
		private readonly ControllerState state;
		private readonly TcpListener commandListener;
		private readonly TcpListener statusListener;
		private readonly List<TcpClient> clients = new List<TcpClient>();
		private readonly List<TcpClient> statusClients = new List<TcpClient>();

		public TcsPort(ControllerState state, IPAddress address, int commandPort, int statusPort)
		{
			this.state = state;
			commandListener = new TcpListener(address, commandPort);
			statusListener = new TcpListener(address, statusPort);
			commandListener.Start();
			statusListener.Start();
			state.PowerChanged += State_PowerChanged;
			state.OutputWritten += State_OutputWritten;
			new Thread(() => Accept(commandListener, clients, true)) { IsBackground = true, Name = "TCS commands" }.Start();
			new Thread(() => Accept(statusListener, statusClients, false)) { IsBackground = true, Name = "TCS status" }.Start();
		}

		public void Dispose()
		{
			state.PowerChanged -= State_PowerChanged;
			state.OutputWritten -= State_OutputWritten;
			commandListener.Stop();
			statusListener.Stop();
			foreach (List<TcpClient> list in new[] { clients, statusClients })
			{
				lock (list)
				{
					foreach (TcpClient client in list)
						client.Close();
					list.Clear();
				}
			}
		}

		private void Accept(TcpListener listener, List<TcpClient> list, bool serve)
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					lock (list)
						list.Add(client);
					if (serve)
						new Thread(() => Serve(client)) { IsBackground = true, Name = "TCS command client" }.Start();
				}
			}
			catch (SocketException)
			{
				// The listener was stopped.
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
				{
					var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						line = line.Trim();
						if (line.Length == 0)
							continue;
						writer.WriteLine(Execute(line));
						if (line.Equals("exit", StringComparison.OrdinalIgnoreCase))
							break;
					}
				}
			}
			catch (IOException)
			{
				// The client went away.
			}
			catch (ObjectDisposedException)
			{
			}
			finally
			{
				lock (clients)
					clients.Remove(client);
			}
		}

		/// <summary>One command line to its reply line.</summary>
		public string Execute(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string[] args = words.Skip(1).ToArray();
			switch (words[0].ToLowerInvariant())
			{
				case "nop":
				case "attach":
				case "exit":
					return "0";
				case "version":
					return Reply(Read(ParameterDatabase.System_SoftwareVersion));
				case "hp":
					if (args.Length == 0)
						return Reply(Read(ParameterDatabase.OperationModes_PowerEnable));
					return Done(Write(ParameterDatabase.OperationModes_PowerEnable, -1, 0, args[0]));
				case "home":
				case "homeall":
					return Done(Write(ParameterDatabase.OperationModes_PerformHoming, -1, 0, "1"));
				case "selectrobot":
					return args.Length == 1 && args[0] == "1" ? "0" : Code(ControllerState.InvalidArgument);
				case "mspeed":
					if (args.Length == 0)
						return Reply(Read(ParameterDatabase.DigitalIO_SystemWideTestSpeedInPercent));
					return Done(Write(ParameterDatabase.DigitalIO_SystemWideTestSpeedInPercent, -1, 0, args[0]));
				case "sysstate":
				case "state":
					return Reply(Read(ParameterDatabase.OperationModes_PowerAutoExecuteState));
				case "pd":
					if (args.Length != 4 || !args.All(a => int.TryParse(a, out _)))
						return Code(ControllerState.InvalidArgument);
					return Reply(state.ReadParameter(Int(args[0]), Int(args[1]), Int(args[2]), Int(args[3])));
				case "pc":
					if (args.Length != 5 || !args.Take(4).All(a => int.TryParse(a, out _)))
						return Code(ControllerState.InvalidArgument);
					return Done(state.WriteParameter(Int(args[0]), Int(args[1]), Int(args[2]), Int(args[3]), args[4]));
				case "sig":
					if (args.Length == 2)
					{
						ControllerReply forced = Write(ParameterDatabase.DigitalIO_ForceDIOOnOrOff, 0, 0, args[0] + "," + (args[1] == "0" ? "-1" : "1"));
						if (forced.Code < 0)
							return Code(forced.Code);
					}
					if (args.Length == 0)
						return Code(ControllerState.InvalidArgument);
					ControllerReply shown = state.ShowSignal(args[0]);
					return shown.Code < 0 ? Code(shown.Code) : "0 " + shown.Data.Substring(shown.Data.IndexOf(':') + 1).Trim();
				case "wherej":
					return Reply(Read(ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm));
				case "wherec":
					return Reply(Read(ParameterDatabase.HomingAndJogging_ActualCartesianPositionInMmAndDeg));
				case "where":
					return Reply(Read(ParameterDatabase.HomingAndJogging_ActualCartesianPositionInMmAndDeg), Read(ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm));
				case "tool":
					if (args.Length == 0)
						return Reply(Read(ParameterDatabase.HomingAndJogging_CurrentTool));
					return Done(Write(ParameterDatabase.HomingAndJogging_CurrentTool, 1, 0, string.Join(",", args)));
				case "halt":
					return Done(Write(ParameterDatabase.DigitalIO_JogSpeedInPercent, 0, 0, "0"));
			}
			return Code(ControllerState.UnknownCommand);
		}

		private ControllerReply Read(ParameterDatabase id) => state.ReadParameter((int)id, 1, 0, 0);

		private ControllerReply Write(ParameterDatabase id, int unit, int index, string value) => state.WriteParameter((int)id, unit, 0, index, value);

		/// <summary>"0" and the values (a list's commas become spaces), or the error code.</summary>
		private static string Reply(params ControllerReply[] replies)
		{
			ControllerReply failed = replies.FirstOrDefault(r => r.Code < 0);
			if (failed != null)
				return Code(failed.Code);
			var values = replies.Select(r => r.Data).Where(d => d.Length > 0).Select(d => d.Substring(d.IndexOf('=') + 1).Trim('"').Replace(',', ' '));
			return string.Join(" ", new[] { "0" }.Concat(values));
		}

		/// <summary>"0" when a write is taken, else its error code.</summary>
		private static string Done(ControllerReply reply) => reply.Code < 0 ? Code(reply.Code) : "0";

		private static string Code(int code) => code.ToString(CultureInfo.InvariantCulture);

		private static int Int(string text) => int.Parse(text, CultureInfo.InvariantCulture);

		private void State_PowerChanged(int code, string text) => SendStatus("0 " + code + " " + text);

		private void State_OutputWritten(string thread, string text) => SendStatus(thread + ": " + text.TrimEnd());

		private void SendStatus(string line)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
			lock (statusClients)
			{
				foreach (TcpClient client in statusClients.ToArray())
				{
					try
					{
						client.GetStream().Write(bytes, 0, bytes.Length);
					}
					catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is ObjectDisposedException)
					{
						client.Close();
						statusClients.Remove(client);
					}
				}
			}
		}
	}
}
