/*
 * Builds and parses the discovery frame: a fixed six-byte marker (0, 0, 0xFF, 0xFF, 0, 0), then
 * the big-endian total length, command and data length in two bytes each, followed by the UTF-8
 * data. FormatCommand writes this layout, and ParseBuffer reads it back, accepting a buffer only
 * when both length fields match its actual size.
 */
using System;
using System.Text;

namespace Ralvenia.Common.Communication.Protocols.GplDiscovery
{
    internal static class BroadcastUtils
    {

        public static byte[] FormatCommand(int Command, string Data)
        {
            byte[] aData = Encoding.UTF8.GetBytes(Data);

            byte[] aBuffer;
            // The total counts the 12-byte header plus the encoded data; for Data "abc" it is 15,
            // so bytes 6 and 7 are 0 and 15, and bytes 10 and 11 are 0 and 3.
            int length = 12 + aData.Length;
            aBuffer = new byte[length];

            aBuffer[0] = 0;
            aBuffer[1] = 0;
            aBuffer[2] = 0xFF;
            aBuffer[3] = 0xFF;
            aBuffer[4] = 0;
            aBuffer[5] = 0;
            aBuffer[6] = (byte)(length / 256);  // HIBYTE of Length (this + data length)
            aBuffer[7] = (byte)(length & 255);  // LOBYTE of Length (this + data length)
            aBuffer[8] = (byte)(Command / 256);   // HIBYTE of command
            aBuffer[9] = (byte)(Command & 255);   // LOBYTE of command
            aBuffer[10] = (byte)(aData.Length / 256); // HIBYTE of data data length
            aBuffer[11] = (byte)(aData.Length & 255);  // LOBYTE of data data length

            Array.Copy(aData, 0, aBuffer, 12, aData.Length);

            return aBuffer;
        }

        /// <summary>
        /// The marker bytes 0 to 5 are not checked. Command is assigned before the data-length
        /// check, so a rejected buffer can still leave a nonzero command while data stays null.
        /// </summary>
        public static bool ParseBuffer(byte[] buffer, out int command, out string data)
        {
            command = 0;
            data = null;
            int length = buffer.Length;
            if (length < 12)
                return false;

            if (length != (buffer[6] * 256) + buffer[7])
                return false;

            command = (buffer[8] * 256) + buffer[9];

            int dataLength = buffer[10] * 256 + buffer[11];
            if (length != dataLength + 12)
                return false;

            data = Encoding.UTF8.GetString(buffer, 12, dataLength);
            return true;
        }

    }
}
