using System.Collections.Concurrent;
using System.Text;

namespace Ralvenia.Common.Communication.Protocols.Logging.Network.Server
{
    /// <summary>
    /// Log lines waiting to be sent to one network log client. Lines are queued from the log
    /// events and taken in one block by the sending thread.
    /// </summary>
    public class LogBuffer
    {
        private readonly ConcurrentQueue<string> messages = new ConcurrentQueue<string>();

        public void Enqueue(string message)
        {
            this.messages.Enqueue(message);
        }

        /// <summary>All queued lines, each ending with CR LF; empty when nothing is queued.</summary>
        public string GetLogMessage()
        {
            var builder = new StringBuilder();
            while (this.messages.TryDequeue(out string message))
            {
                builder.Append(message).Append("\r\n");
            }
            return builder.ToString();
        }
    }
}
