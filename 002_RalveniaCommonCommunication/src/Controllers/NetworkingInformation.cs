/*
 * Exposes serial port, IP settings and Ethernet counters as properties. Each get or set is one
 * round trip through the shared `Handle`, with no caching. Integer getters return 0 when the read
 * fails. Setters turn numbers into strings with `StringUtils.ToString` and send them without
 * checking the result. Several counters share one data ID and differ only by the last index.
 */
using System;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
	public class NetworkingInformation : InformationBase
	{
		/// <summary>
		/// All COM1 properties address index 1 in the second argument. A read of 0 cannot be told
		/// apart from a failed read.
		/// </summary>
		public int Com1BaudRate
		{
			get 
			{ 
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.SerialCommunications_Com1_BaudRate,1,0,0, out val)) return 0;
				return val;
			}
			set { Handle.SetDataID(ParameterDatabase.SerialCommunications_Com1_BaudRate, 1,0,0, StringUtils.ToString(value)); }
		}

		public int Com1CharSize
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.SerialCommunications_Com1_BitsPerCharacter,1,0,0, out val)) return 0;
				return val;
			}
			set { Handle.SetDataID(ParameterDatabase.SerialCommunications_Com1_BitsPerCharacter, 1, 0, 0, StringUtils.ToString(value)); }
		}

		public int Com1StopBits
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.SerialCommunications_Com1_StopBits,1,0,0, out val)) return 0;
				return val;
			}
			set { Handle.SetDataID(ParameterDatabase.SerialCommunications_Com1_StopBits, 1, 0, 0, StringUtils.ToString(value)); }
		}

		public int Com1Parity
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.SerialCommunications_Com1_Parity,1,0,0, out val)) return 0;
				return val;
			}
			set { Handle.SetDataID(ParameterDatabase.SerialCommunications_Com1_Parity,1,0,0, StringUtils.ToString(value)); }
		}

		public int Com1FlowControl
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.SerialCommunications_Com1_HardwareFlowControl,1,0,0, out val)) return 0;
				return val;
			}
			set { Handle.SetDataID(ParameterDatabase.SerialCommunications_Com1_HardwareFlowControl,1,0,0, StringUtils.ToString(value)); }
		}

		/// <summary>
		/// Any stored text other than exactly "0", including an empty reply, counts as true. The
		/// setter only ever writes "1" or "0".
		/// </summary>
		public bool UseAlternateWebPage
		{
			get
			{
				string val = Handle.ReadDataID(ParameterDatabase.NetworkSettings_WebStartApplicationPage).objDataValue;
				return val != "0";
			}
			set
			{
				string val = value ? "1" : "0";
				Handle.SetDataID(ParameterDatabase.NetworkSettings_WebStartApplicationPage, val);
			}
		}

		/// <summary>
		/// The address text is passed through as is, with no format check either way.
		/// </summary>
		public string IpAddress
		{
			get { return Handle.ReadDataID(ParameterDatabase.NetworkSettings_LocalIPAddress).objDataValue; }
			set { Handle.SetDataID(ParameterDatabase.NetworkSettings_LocalIPAddress, value); }
		}

		public string SubnetAddress
		{
			get { return Handle.ReadDataID(ParameterDatabase.NetworkSettings_IPSubnetMask).objDataValue; }
			set { Handle.SetDataID(ParameterDatabase.NetworkSettings_IPSubnetMask, value); }
		}

		public string GatewayAddress
		{
			get { return Handle.ReadDataID(ParameterDatabase.NetworkSettings_IPGatewayAddress).objDataValue; }
			set { Handle.SetDataID(ParameterDatabase.NetworkSettings_IPGatewayAddress, value); }
		}

		public String RalveniaVisionIPAddress
		{
			get { return Handle.ReadDataID(ParameterDatabase.NetworkSettings_VisionServerIPAddress).objDataValue; }
			set { Handle.SetDataID(ParameterDatabase.NetworkSettings_VisionServerIPAddress, 0, 0, 1, value); }
		}

		/// <summary>
		/// The Ethernet statistics ID is read at last index 1 to 4: packets received, packets sent,
		/// bad packets received and bad packets sent.
		/// </summary>
		public int PacketsReceived
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.NetworkSettings_EthernetStatistics,0,0,1, out val)) return 0;
				return val;
			}
		}

		public int PacketsSent
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.NetworkSettings_EthernetStatistics,0,0,2, out val)) return 0;
				return val;
			}
		}

		public int BadPacketsReceived
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.NetworkSettings_EthernetStatistics,0,0,3, out val)) return 0;
				return val;
			}
		}

		public int BadPacketsSent
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.NetworkSettings_EthernetStatistics,0,0,4, out val)) return 0;
				return val;
			}
		}

		/// <summary>
		/// Internal, so instances are only created from inside this assembly.
		/// </summary>
		internal NetworkingInformation(Protocols.GplComm.Communications handle) : base(handle)
		{

		}

	}
}
