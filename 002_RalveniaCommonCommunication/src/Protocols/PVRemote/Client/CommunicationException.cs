/*
 * Wraps a failed remote command's numeric result code with optional response text; the enum-based
 * constructor leaves Response null.
 */
using System;
using Ralvenia.Common.Communication.Protocols.PVComm;

namespace Ralvenia.Common.Communication.Protocols.PVRemote.Client
{
	public class CommunicationException : Exception
	{
		public int ErrorCode { get; private set; }

		public string Response { get; private set; }

		public CommunicationException(ErrorCodes code)
		{
			ErrorCode = (int)code;
		}

		/// <summary>
		/// The connection class throws through this constructor whenever a command returns a
		/// negative result code.
		/// </summary>
		public CommunicationException(int errorCode, string response)
		{
			ErrorCode = errorCode;
			Response = response;
		}
	}
}
