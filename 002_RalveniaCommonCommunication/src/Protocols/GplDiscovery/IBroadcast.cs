/*
 * Declares a broadcast socket that opens with a receive timeout defaulting to 300, sends and
 * receives raw buffers and command broadcasts, and returns received data through ref parameters.
 */
namespace Ralvenia.Common.Communication.Protocols.GplDiscovery
{
    public interface IBroadcast
    {
        bool SocketsPending { get; }
        bool Open(int receiveTimeout = 300);
        void Close();
        void SendBuffer(byte[] Buffer, string SendIp, int SendPort);
        void ReceiveBuffer(ref byte[] Buffer, ref string SourceIp, ref int SourcePort);
        void SendBroadcast(int Command, string Data);
        void ReceiveBroadcast(bool IgnoreLocal, ref int Command, ref string Data, ref string SourceIp, ref int SourcePort);
    }
}
