using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Protocols.PVRemote.Client
{
	/// <summary>
	/// Line-based text client: each command is one UTF-8 line ending in "\n" and each reply is one
	/// line read back. Calls are not synchronized, so concurrent callers can pair a command with
	/// another command's reply.
	/// </summary>
	public class ClientConnectionRemote
	{
		private TcpClient tClient;
		StreamReader inStream = null;
		NetworkStream netStream = null;

		private const int DefaultTimeout = 60000; //one minute
		private const int DefaultConnectionTimeout = 5000; //five seconds

		/// <summary>
		/// Attempts to connect to a remote instance of Prospector.
		/// </summary>
		/// <remarks>Connection attempts will timeout after the connection timeout (five seconds by default). </remarks>
		/// <param name="remoteName">Name/IP of the machine to connect to.</param>
		/// <param name="remotePort">TCP/IP port on the remote machine to use.</param>
		/// <param name="timeout">Timeout in milliseconds, for commands to be executed. Defaults to 60,000 (1 min).</param>
		/// <param name="connectionTimeout">Timeout in milliseconds, for connections to be established. Defaults to 5,000 (5 secs).</param>
		/// <exception cref="SocketException">Thrown if connection could not be established.</exception>
		public void Connect(string remoteName, int remotePort, int timeout = DefaultTimeout, int connectionTimeout = DefaultConnectionTimeout)
		{
			// Tears down any earlier connection first, so calling Connect twice never leaks a
			// socket.
			Disconnect();

			//setup network connection
			tClient = new TcpClient();
			IPAddress[] addr = Dns.GetHostAddresses(remoteName);

			//try to connect with short timeout
			if(!tClient.ConnectAsync(addr, remotePort).Wait(connectionTimeout))
			{
				tClient.Close();

				// 10060 is the Winsock connection-timed-out code, so callers see the same error as
				// a native connect timeout.
				throw new SocketException(10060);
			}

			netStream = tClient.GetStream();
			// Read and write timeouts apply to every later command, so a server that never answers
			// a command raises an IOException after timeout ms.
			netStream.ReadTimeout = timeout;
			netStream.WriteTimeout = timeout;
			// The reader wraps the same stream and keeps a buffer, so replies must only be read
			// through inStream and never straight from netStream.
			inStream = new StreamReader(netStream);
		}

		/// <summary>
		/// Attempt to disconnect.
		/// </summary>
		public void Disconnect()
		{
			// Safe to call when not connected; each field is nulled so a later Send/Recv sees no
			// client and does nothing.
			if (null != tClient)
				tClient.Close();
			tClient = null;
			if (null != inStream)
				inStream.Close();
			inStream = null;
			if (null != netStream)
				netStream.Close();
			netStream = null;
		}

		/// <summary>
		/// Execute a specified visionserver process.
		/// </summary>
		/// <param name="processName">Process name in visionserver.cfg to be run.</param>
		/// <exception cref="CommunicationException">Thrown if the command could not be completed.</exception>
		public void Run(string processName)
		{
			string response = string.Empty;
			string command = "run " + processName;
			int result = SendPVCommand(command, ref response);

			if (result < 0)
			{
				throw new CommunicationException(result, response);
			}
		}

		/// <summary>
		/// Attempt to execute a specified visionserver process.
		/// </summary>
		/// <param name="processName">Process name in visionserver.cfg to be run.</param>
		/// <param name="reply">Reply from PVRemote (this is group:sequence)</param>
		/// <returns>Result value. Zero means success.</returns>
		public int TryRun(string processName, out string reply)
		{
			reply = string.Empty;
			string command = "run " + processName;
			return SendPVCommand(command, ref reply);
		}

		/// <summary>
		/// Attempt to load a specified visionserver project.
		/// </summary>
		/// <param name="projectName">Project name to be loaded</param>
		/// <param name="reply">Reply from PVRemote (this is group:sequence)</param>
		/// <returns>Result value. Zero means success.</returns>
		public int LoadProject(string projectName, out string reply)
		{
			reply = string.Empty;
			string command = "load project " + projectName;
			return SendPVCommand(command, ref reply);
		}

		/// <summary>
		/// Retrieves a property or variable value from Prospector.
		/// </summary>
		/// <typeparam name="T">The type for the value returned by Prospector. This type must be convertable from a string.</typeparam>
		/// <param name="name">The name / path of the property or variable to read.</param>
		public T GetProperty<T>(string name)
		{
			string value;
			int result = GetProperty(name, out value);
			if (result < 0)
			{
				throw new CommunicationException(result, value);
			}
			return Convert<T>(value);
		}

		/// <summary>
		/// Retrieves a property or variable value from Prospector.
		/// </summary>
		/// <typeparam name="T">The type for the value returned by Prospector. This type must be convertable from a string.</typeparam>
		/// <param name="name">The name / path of the property or variable to read.</param>
		/// <param name="arguments">Any additional arguments required by Prospector to locate the requested value</param>
		public T GetProperty<T>(string name, string arguments)
		{
			string value;
			int result = GetProperty(name + " " + arguments, out value);
			if (result < 0)
			{
				throw new CommunicationException(result, value);
			}
			return Convert<T>(value);
		}

		/// <summary>
		/// Retrieves a list of properties or variables from Prospector.
		/// </summary>
		/// <typeparam name="T">The type for the values returned by Prospector. This type must be convertable from a string.</typeparam>
		/// <param name="name">The name / path of the property or variable to read.</param>
        /// <param name="delimiter">The separator character to use to split the returned values.</param>
        /// <param name="arguments">Any additional arguments required by Prospector to locate the requested value</param>
		public T[] GetPropertyList<T>(string name, string arguments = "", char delimiter = ' ')
        {
            List<T> properties = new List<T>();

            string command = string.IsNullOrEmpty(arguments) ? name : name + " " + arguments;

            string response;
            int result = GetProperty(command, out response);

            if (result < 0)
            {
                throw new CommunicationException(result, response);
            }

            // Empty entries are dropped, so an empty response gives an empty array and repeated
            // delimiters do not yield default values.
            string[] used = response.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string value in used)
            {
                T currentProperty = Convert<T>(value);
                properties.Add(currentProperty);
            }

            return properties.ToArray();
        }
		/// <summary>
		/// Retrieves a property or variable value from Prospector.
		/// </summary>
		/// <typeparam name="T">The type for the value returned by Prospector. This type must be convertable from a string.</typeparam>
		/// <param name="name">The name / path of the property or variable to read.</param>
		/// <param name="value">Output value to be populated.</param>
		public int TryGetProperty<T>(string name, out T value)
		{
			int response;
			value = default(T);
			string text;
			response = GetProperty(name, out text);
			if (response < 0)
			{
				return response;
			}
			//use TypeConverter in preference to Type.Parse
			TypeConverter convert = TypeDescriptor.GetConverter(typeof(T));
			if (convert.CanConvertFrom(typeof(string)))
			{
				// The string is parsed with the invariant culture, so "1.5" parses the same on
				// every machine locale.
				value = (T)convert.ConvertFromInvariantString(text);
			}
			else
			{
				//now try parse
				MethodInfo parseMethod = typeof(T).GetMethod("Parse", new[] { typeof(string) });
				if (null == parseMethod)
					throw new InvalidOperationException("Unable to convert to specified type");

				value = (T)parseMethod.Invoke(null, new object[] { text });
			}
			return response;
		}

		/// <summary>
		/// Attempts to set a value in Prospector.
		/// </summary>
		/// <typeparam name="T">The type of the value to be set.</typeparam>
		/// <param name="name">Name / path of the value to be set.</param>
		/// <param name="value">The value to be set in Prospector.</param>
		public void SetProperty<T>(string name, T value)
		{
			//convert to string from the supplied type
			string sValue = TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);

			int result = SetProperty(name, sValue);

			if (result < 0)
			{
				// The exception carries the value that was sent, not the server reply.
				throw new CommunicationException(result, sValue);
			}
		}

		/// <summary>
		/// Attempts to set a value in Prospector.
		/// </summary>
		/// <typeparam name="T">The type of the value to be set.</typeparam>
		/// <param name="name">Name / path of the value to be set.</param>
		/// <param name="value">The value to be set in Prospector.</param>
		public int TrySetProperty<T>(string name, T value)
		{
			//convert to string from the supplied type
			string sValue = TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);

			return SetProperty(name, sValue);
		}

		/// <summary>
		/// Get result from a Find job.
		/// </summary>
		/// <param name="name">Process name of the Find job.</param>
		/// <param name="resultNumber">Result number to be obtained, starts at 0</param>
		/// <param name="results">Output parameter populated with results if successful.</param>
		/// <returns>0 on success, <0 on error.</returns>
		public int GetResults(string name, int resultNumber, out PvResults results)
		{
			results = null;
			// Example: name "find1", resultNumber 2 sends "getresults find1 2".
			string command = "getresults " + name + " " + StringUtils.ToString(resultNumber);
			string value = string.Empty;
			int response = SendPVCommand(command, ref value);
			if (response >= 0)
			{
				results = DecodeSingleResult(value);
			}
			return response;
		}

		/// <summary>
		/// Get all results from a Find job.
		/// </summary>
		/// <param name="name">Process name of the Find job</param>
		/// <param name="results">Output parameter populated with results if successful.</param>
		/// <returns>0 on success, <0 on error.</returns>
		public int GetAllResults(string name, out PvResults[] results)
		{
			List<PvResults> iresults = new List<PvResults>();
			int response = -4091; //get process results
			string command = "getallresults " + name;
			string value = string.Empty;
			response = SendPVCommand(command, ref value);
			if (response >= 0)
			{
				// Results are separated by '|'. Entries that decode to null, such as a blank
				// trailing entry, are skipped, so the array can be shorter than the split count.
				string[] resultsString = value.Split('|');
				results = new PvResults[resultsString.Length];
				for (int i = 0; i < resultsString.Length; i++)
				{
					PvResults result = DecodeAllResult(resultsString[i]);
					if (result != null)
					{
						iresults.Add(result);
					}
				}
			}
			// On error this still assigns an empty array, never null.
			results = iresults.ToArray();
			return response;
		}

		/// <summary>
		/// Retrieve the number of available results from the last Find job.
		/// </summary>
		/// <param name="name">Process name of the Find job.</param>
		/// <param name="resultCount">Output parameter populated with result count on success, 0 otherwise.</param>
		/// <returns>0 on success, <0 on error.</returns>
		public int GetNumResults(string name, out int resultCount)
		{
            resultCount = 0;
            string command = "getnumresults " + name;
            string value = string.Empty;

            int result = SendPVCommand(command, ref value);
            if (result >= 0)
            {
                resultCount = NumberUtils.ConvertToInteger(value);
                // Returns 0 rather than the server's positive code, matching SendPVCommand's
                // success value.
                return 0;
            }
            return result;
		}

		/// <summary>
		/// Send a PVComm command to Prospector and retreive the response
		/// </summary>
		/// <param name="command">The PVComm command</param>
		/// <param name="value">Any data returned with the PVComm response</param>
		private int SendPVCommand(string command, ref string value)
		{
			int response;
			string data = "";
			try
			{
				//send to server
				SendLF(command);
				//retrieve reply
				RecvLF(ref data);
				// A reply is "<code> <data>", for example "0 12.5 3" gives code 0 and value "12.5
				// 3". A bare "<code>" gives an empty value.
				int pos = data.IndexOf(" ");
				int returnCode;
				if (pos >= 0)
				{
					value = data.Substring(pos + 1).Trim(); ;
					returnCode = NumberUtils.ConvertToInteger(data.Substring(0, pos));
				}
				else
				{
					value = "";
					returnCode = NumberUtils.ConvertToInteger(data);
				}
				// Any non-negative code counts as success and is normalised to 0, so callers can
				// only test for less than 0.
				if (0 <= returnCode)
				{
					response = 0;
				}
				else
				{
					response = returnCode;
					// On failure the value is replaced with a message quoting the command and the
					// raw reply, for use as the exception text.
					value = "Error processing command " + command + ": " + data;
				}
			}
			catch (Exception e)
			{
				// Socket, timeout and parse failures all collapse to -1 with the exception message
				// in value, so this method does not throw.
				response = -1;
				value = "Error processing command " + command + ": " + e.Message;
			}
			return response;
		}

		/// <summary>
		/// Retrieves a property from Prospector over the PVRemote protocol.
		/// </summary>
		private int GetProperty(string name, out string value)
		{
			value = string.Empty;
			string data = "";
			int response;
			try
			{
				//send property get commmand
				SendLF("property get " + name);
				//retreive reply - data
				RecvLF(ref data);
				int pos = data.IndexOf(" ");
				int returnCode;
				if (pos >= 0)
				{
					value = data.Substring(pos + 1).Trim(); ;
					returnCode = NumberUtils.ConvertToInteger(data.Substring(0, pos));
				}
				else
				{
					value = "";
					returnCode = NumberUtils.ConvertToInteger(data);
				}
				if (0 <= returnCode )
				{
					response = 0;
				}
				else
				{
					// Unlike SendPVCommand, any negative server code is reported as -1 and the
					// actual code survives only in the message text.
					value = "Error reading property " + name + ": " + data;
					response = -1;
				}
			}
			catch (Exception e)
			{
				response = -1;
				value = "Error reading property " + name + ": " + e.Message;
			}
			return response;
		}

		/// <summary>
		/// Sends a property set command to Prospector using the PVRemote protocol and gets the response.
		/// </summary>
		private int SetProperty(string name, string value)
		{
			string data = "";
			// There is no try/catch here, so I/O errors propagate to the caller, and the server's
			// code is returned unnormalised.
			int result = -1;
			//send property set commmand
			SendLF("property set " + name + " " + value);
			//retreive reply - data
			RecvLF(ref data);
			// ReadLine returns null when the server closes the stream, which leaves the result at
			// -1.
			if (null != data)
			{
				int pos = data.IndexOf(" ");
				if (pos >= 0)
				{
					result = NumberUtils.ConvertToInteger(data.Substring(0, pos));
				}
				else
				{
					result = NumberUtils.ConvertToInteger(data);
				}
			}
			return result;
		}

		/// <summary>
		/// Send command to PVRemote
		/// </summary>
		private void SendLF(string data)
		{
			// When not connected the command is silently dropped.
			if (null != tClient)
			{
				Byte[] Cmmd = System.Text.Encoding.UTF8.GetBytes(data + "\n");
				netStream.Write(Cmmd, 0, Cmmd.Length);
			}
		}

		/// <summary>
		/// Receive response from PVRemote
		/// </summary>
		private void RecvLF(ref string data)
		{
			if (null == tClient)
			{
				data = "";
				return;
			}
			try
			{
				data = inStream.ReadLine();
			}
			catch (IOException)
			{
				// A failed read, such as a timeout, closes the connection, since a late reply would
				// otherwise be read as the next command's reply.
				Disconnect();
				throw;
			}
		}

		/// <summary>
		/// Converts the Prospector string (PVRemote response) to appropriate type 
		/// </summary>
		private T Convert<T>(string sValue)
		{
			T value;
			//use TypeConverter in preference to Type.Parse
			TypeConverter convert = TypeDescriptor.GetConverter(typeof(T));
			if (convert.CanConvertFrom(typeof(string)))
			{
				value = (T)convert.ConvertFromInvariantString(sValue);
			}
			else
			{
				//now try parse
				MethodInfo parseMethod = typeof(T).GetMethod("Parse", new[] { typeof(string) });
				if (null == parseMethod)
					throw new InvalidOperationException("Unable to convert to specified type");

				value = (T)parseMethod.Invoke(null, new object[] { sValue });
			}
			return value;
		}

		/// <summary>
		/// Converts the Prospector string (PVRemote response) to PvResults object
		/// </summary>
		private PvResults DecodeAllResult(string resultItem)
		{
			PvResults result = null;
			string positionInfo;
			string sDataInfo;
			string strDataInfo;
			DecodeResultString(resultItem, out positionInfo, out sDataInfo, out strDataInfo);

			string[] toks = positionInfo.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Needs at least 11 tokens; shorter strings return null and are skipped by
			// GetAllResults. toks[1] (Excess) is not read.
			if (toks.Length >= 11)
			{
				//Tokens:
				// Status  Excess Object# X Y Z Yaw Pitch Roll IsInserting InsertActual

				result = new PvResults();
				result.Status = NumberUtils.ConvertToInteger(toks[0]);
				result.ObjectID = NumberUtils.ConvertToInteger(toks[2]);
				result.Xpos = NumberUtils.ConvertToSingle(toks[3]);
				result.Ypos = NumberUtils.ConvertToSingle(toks[4]);
				result.Zpos = NumberUtils.ConvertToSingle(toks[5]);
				result.Yaw = NumberUtils.ConvertToSingle(toks[6]);
				result.Pitch = NumberUtils.ConvertToSingle(toks[7]);
				result.Roll = NumberUtils.ConvertToSingle(toks[8]);
				result.InsStatus = NumberUtils.ConvertToBoolean(toks[9]);
				result.InsActual = NumberUtils.ConvertToSingle(toks[10]);
				//if there is info, create an array
				if (!string.IsNullOrEmpty(sDataInfo))
				{
					toks = sDataInfo.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					result.Info = toks.Select(s => NumberUtils.ConvertToSingle(s)).ToArray();
				}
				//if there is strData, add it
				result.srtData = strDataInfo;
			}
			return result;
		}

		/// <summary>
		/// Converts the Prospector string (PVRemote response) to PvResults object
		/// </summary>
		private PvResults DecodeSingleResult(string resultItem)
		{
			PvResults result = null;
			string positionInfo;
			string sDataInfo;
			string strDataInfo;
			DecodeResultString(resultItem, out positionInfo, out sDataInfo, out strDataInfo);

			string[] toks = positionInfo.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// The single-result layout differs from getallresults: there is no status, the
			// position comes first, and the object number is token 6.
			if (toks.Length >= 9)
			{
				//Tokens:
				// X Y Z Yaw Pitch Roll Exc# IsInserting InsertActual

				result = new PvResults();
				result.Xpos = NumberUtils.ConvertToSingle(toks[0]);
				result.Ypos = NumberUtils.ConvertToSingle(toks[1]);
				result.Zpos = NumberUtils.ConvertToSingle(toks[2]);
				result.Yaw = NumberUtils.ConvertToSingle(toks[3]);
				result.Pitch = NumberUtils.ConvertToSingle(toks[4]);
				result.Roll = NumberUtils.ConvertToSingle(toks[5]);
				result.ObjectID = NumberUtils.ConvertToInteger(toks[6]);
				result.InsStatus = NumberUtils.ConvertToBoolean(toks[7]);
				result.InsActual = NumberUtils.ConvertToSingle(toks[8]);
				//if there is info, create an array
				if (!string.IsNullOrEmpty(sDataInfo))
				{
					toks = sDataInfo.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					result.Info = toks.Select(s => NumberUtils.ConvertToSingle(s)).ToArray();
				}
				//if there is strData, add it
				result.srtData = strDataInfo;
			}
			return result;
		}

		/// <summary>
		/// Decode the result data string from visionserver (PVRemote) to the following format <position info> <string> (<sData>)
		/// </summary>
		private void DecodeResultString(string result, out string positionInfo, out string sDataInfo, out string strDataInfo)
		{
			// Both stay null when their brackets are absent, so srtData is null when there is no
			// [] section.
			sDataInfo = null;
			strDataInfo = null;
			
			// Note: It is not possible to have sData without 'strData' in the VisionServer Results

			//look for sData - its inclosed in ()
			int start = result.IndexOf('(');
			int end = result.IndexOf(')');
			if (start >= 0 && end >= 0)
			{
				sDataInfo = result.Substring(start + 1, end - start - 1);
				string temp = result.Substring(0, start);
				string end1 = result.Substring(end + 1);
				result = temp + end1;
			}

			//look for strData - its inclosed in []
			start = result.IndexOf('[');
			end = result.IndexOf(']');
			if (start >= 0 && end >= 0)
			{
				strDataInfo = result.Substring(start + 1, end - start - 1);
				string temp = result.Substring(0, start);
				string end2 = result.Substring(end + 1);
				result = temp + end2;
			}
			// What remains is the space-separated position tokens with both bracketed sections cut
			// out.
			positionInfo = result;
		}
		
	}
}
