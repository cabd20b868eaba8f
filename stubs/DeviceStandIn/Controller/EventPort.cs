// Stand-in for the robot controller: its event port (TCP 1403), in the frames EventClientClass decodes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// Sends every connected client a thread's output as "&lt;E&gt;3,thread&lt;L&gt;n&lt;/L&gt;text&lt;/E&gt;"
	/// and a power change as "&lt;E&gt;0,&lt;STATUS&gt;code,text&lt;/STATUS&gt;&lt;/E&gt;".
	/// </summary>
	public sealed class EventPort : IDisposable
	{
		private readonly ControllerState state;
		private readonly TcpListener listener;
		private readonly List<TcpClient> clients = new List<TcpClient>();

		/// <summary>The clients accepted so far that have not been dropped.</summary>
		public int ClientCount
		{
			get
			{
				lock (clients)
					return clients.Count;
			}
		}

		public EventPort(ControllerState state, IPAddress address, int port)
		{
			this.state = state;
			listener = new TcpListener(address, port);
			listener.Start();
			state.OutputWritten += State_OutputWritten;
			state.PowerChanged += State_PowerChanged;
			new Thread(Accept) { IsBackground = true, Name = "Controller events" }.Start();
		}

		public void Dispose()
		{
			state.OutputWritten -= State_OutputWritten;
			state.PowerChanged -= State_PowerChanged;
			listener.Stop();
			lock (clients)
			{
				foreach (TcpClient client in clients)
					client.Close();
				clients.Clear();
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

		private void State_OutputWritten(string thread, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			Send("<E>" + (int)GPLEventObj.GPLEvents.EventOutput + "," + thread + "<L>" + data.Length + "</L>" + text + "</E>");
		}

		private void State_PowerChanged(int code, string text)
		{
			Send("<E>" + (int)GPLEventObj.GPLEvents.EventPowerState + ",<STATUS>" + code + "," + text + "</STATUS></E>");
		}

		/// <summary>Clients that can no longer be written to are dropped.</summary>
		private void Send(string frame)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(frame);
			lock (clients)
			{
				foreach (TcpClient client in clients.ToArray())
				{
					try
					{
						client.GetStream().Write(bytes, 0, bytes.Length);
					}
					catch (Exception ex) when (ex is System.IO.IOException || ex is InvalidOperationException || ex is ObjectDisposedException)
					{
						client.Close();
						clients.Remove(client);
					}
				}
			}
		}
	}
}
