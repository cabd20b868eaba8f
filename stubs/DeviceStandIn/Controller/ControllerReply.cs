// Stand-in for the robot controller: one reply of its command port.
namespace DeviceStandIn.Controller
{
	/// <summary>The data lines and status of one reply; an error has a negative code and no data.</summary>
	public sealed class ControllerReply
	{
		public int Code { get; }
		public string Text { get; }
		public string Data { get; }

		private ControllerReply(int code, string text, string data)
		{
			Code = code;
			Text = text;
			Data = data;
		}

		public static ControllerReply Success(string data = "") => new ControllerReply(0, "Success", data);

		public static ControllerReply Error(int code, string text) => new ControllerReply(code, text, string.Empty);

		/// <summary>
		/// The reply as Communications reads it: the data between DATA tags, then the status on a
		/// line of its own (the reader takes at least one line after the one holding the data tag).
		/// </summary>
		public string ToWire() => "<DATA>" + Data + "</DATA>\r\n<STATUS>" + Code + ",\"" + Text + "\"</STATUS>\r\n";
	}
}
