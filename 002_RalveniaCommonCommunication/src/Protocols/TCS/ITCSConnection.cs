/*
 * Declares a TCS connection that connects to an address, sends a command with a timeout and
 * returns a string, and raises events carrying an Int32 and a text.
 */
using System;

namespace Ralvenia.Common.Communication.Protocols.TCS
{
    public interface ITCSConnection
    {
        event Action<Int32, String> StatusMessageReceived;
        event Action<Int32, String> CommandSent;
        event Action<Int32, String> CommandReceived;

        bool IsConnected { get; }
        String Address { get; }

        void Connect(String address);
        void Disconnect();

        String SendCommand(String command, Int32 timeout);
    }
}
