// Stand-in for the robot controller: its command port (TCP 1402), one CRLF line per command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// Reads commands line by line (blank lines are ignored; a "Set Global" value runs up to
	/// character 26) and writes each reply as Communications reads it.
	/// </summary>
	public sealed class CommandPort : IDisposable
	{
		private static readonly Regex ReadCommand = new Regex("^PD\\s+(-?\\d+)\\s*,\\s*(-?\\d+)\\s*,\\s*(-?\\d+)\\s*,\\s*(-?\\d+)\\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex WriteCommand = new Regex("^PC\\s*\\(\\s*(-?\\d+)\\s*,\\s*(-?\\d+)\\s*,\\s*(-?\\d+)\\s*,\\s*(-?\\d+)\\s*\\)\\s*=(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private readonly ControllerState state;
		private readonly TcpListener listener;
		private readonly List<TcpClient> clients = new List<TcpClient>();

		public CommandPort(ControllerState state, IPAddress address, int port)
		{
			this.state = state;
			listener = new TcpListener(address, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "Controller commands" }.Start();
		}

		public void Dispose()
		{
			listener.Stop();
			lock (clients)
			{
				foreach (TcpClient client in clients)
					client.Close();
			}
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					lock (clients)
						clients.Add(client);
					new Thread(() => Serve(client)) { IsBackground = true, Name = "Controller command client" }.Start();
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
				{
					NetworkStream network = client.GetStream();
					var input = new BufferedStream(network);
					string line;
					while ((line = ReadUntil(input, (byte)'\n')) != null)
					{
						line = line.Trim();
						if (line.Length == 0)
							continue;
						string value = null;
						if (line.StartsWith("Set Global ", StringComparison.OrdinalIgnoreCase))
							value = ReadUntil(input, 26) ?? string.Empty;
						byte[] reply = Encoding.UTF8.GetBytes(Execute(line, value).ToWire());
						network.Write(reply, 0, reply.Length);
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

		/// <summary>The text up to (not including) the end byte; null at the end of the stream.</summary>
		private static string ReadUntil(Stream input, byte end)
		{
			var bytes = new List<byte>();
			int b;
			while ((b = input.ReadByte()) >= 0 && b != end)
				bytes.Add((byte)b);
			if (b < 0 && bytes.Count == 0)
				return null;
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		/// <summary>Answers one command from the controller's state.</summary>
		public ControllerReply Execute(string line, string globalValue)
		{
			Match match = ReadCommand.Match(line);
			if (match.Success)
				return state.ReadParameter(Int(match, 1), Int(match, 2), Int(match, 3), Int(match, 4));
			match = WriteCommand.Match(line);
			if (match.Success)
				return state.WriteParameter(Int(match, 1), Int(match, 2), Int(match, 3), Int(match, 4), Unquote(match.Groups[5].Value.Trim()));

			string verb = Word(line, out string rest);
			switch (verb.ToLowerInvariant())
			{
				case "load":
					return state.Load(rest);
				case "unload":
					return state.Unload(rest);
				case "compile":
					return state.Compile(rest);
				case "start":
					return state.Start(rest);
				case "stop":
					return state.Stop(rest);
				case "break":
				case "continue":
				case "step":
					return state.Debug(verb.ToLowerInvariant(), rest);
				case "errorlog":
					return state.ErrorLog(rest);
				case "datalog":
					return state.DataLog(rest);
				case "show":
					return Show(rest);
				case "set":
					return Set(rest, globalValue);
			}
			return state.Reject(ControllerState.UnknownCommand, "Unknown command");
		}

		private ControllerReply Show(string text)
		{
			string what = Word(text, out string rest);
			switch (what.ToLowerInvariant())
			{
				case "thread":
					return state.ShowThread(rest);
				case "stack":
					return state.ShowStack(rest);
				case "break":
					return state.ShowBreak();
				case "global":
					return state.ShowGlobal(rest);
				case "variable":
					return state.ShowVariable(rest);
				case "dio":
					return state.ShowSignal(rest);
			}
			return state.Reject(ControllerState.UnknownCommand, "Unknown command");
		}

		private ControllerReply Set(string text, string globalValue)
		{
			string what = Word(text, out string rest);
			switch (what.ToLowerInvariant())
			{
				case "thread":
					return state.SetThread(rest);
				case "break":
					return state.SetBreak(rest);
				case "nobreak":
					return state.ClearBreak(rest);
				case "global":
					return state.SetGlobal(rest, globalValue ?? string.Empty);
			}
			return state.Reject(ControllerState.UnknownCommand, "Unknown command");
		}

		private static string Word(string text, out string rest)
		{
			text = text.Trim();
			int space = text.IndexOf(' ');
			rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
			return space < 0 ? text : text.Substring(0, space);
		}

		private static int Int(Match match, int group) => int.Parse(match.Groups[group].Value, System.Globalization.CultureInfo.InvariantCulture);

		private static string Unquote(string value) => value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
	}
}
