using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>Replies of the controller's command port: "&lt;DATA&gt;...&lt;/DATA&gt;&lt;STATUS&gt;code,"text"&lt;/STATUS&gt;".</summary>
    public class CommunicationsTests
    {
        private readonly Communications communications = new Communications();

        [Fact]
        public void ReplyIsSplitIntoDataAndStatus()
        {
            // The trailing CRLF of a reply line must not end up in the data or the status.
            MessageObj message = this.communications.DecodeMessage("<DATA>Main 1 2</DATA><STATUS>0,\"Success\"</STATUS>\r\n");

            Assert.True(message.objValid);
            Assert.Equal("Main 1 2", message.objData);
            Assert.Equal(0, message.objStatusCode);
            Assert.Equal("Success", message.objStatusDesc);
        }

        [Fact]
        public void ErrorStatusAndMissingTagsAreReported()
        {
            MessageObj error = this.communications.DecodeMessage("<DATA></DATA><STATUS>-1012,\"Joint out of range\"</STATUS>");

            Assert.Equal(-1012, error.objStatusCode);
            Assert.Equal("Joint out of range", error.objStatusDesc);
            // Empty DATA gives an empty string, not null.
            Assert.Equal(string.Empty, error.objData);
            // Empty input gives an invalid message instead of an exception.
            Assert.False(this.communications.DecodeMessage(string.Empty).objValid);
            // DATA without STATUS throws; Assert.Throws needs the exact type Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => this.communications.DecodeMessage("<DATA>x</DATA>"));
        }

        [Fact]
        public void ControllerClosingBeforeReplyEndsCommandWithTimeoutStatus()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The controller reads the command and closes the connection without replying.
                Task.Run(() =>
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                        new StreamReader(client.GetStream()).ReadLine();
                });
                Assert.True(this.communications.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));

                // SendCmd runs on a task so a hang fails the 10 s wait instead of blocking the
                // test run.
                Task<MessageObj> reply = Task.Run(() => this.communications.SendCmd("show"));
                Assert.True(reply.Wait(10000));
                Assert.False(reply.Result.objValid);
                // A connection closed before any reply gives status -999 and an invalid message.
                Assert.Equal(-999, reply.Result.objStatusCode);
            }
            finally
            {
                // Stop in finally frees the port even when an assert fails.
                listener.Stop();
            }
        }
    }
}
