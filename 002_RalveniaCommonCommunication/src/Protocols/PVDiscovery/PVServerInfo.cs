/*
 * Holds one discovered server's address, port and raw reply, and splits the reply into protocol
 * version, server version, subnet mask and gateway. FormatPayload writes fields in the same
 * semicolon-separated order that ParsePayload reads them.
 */
using System;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Protocols.PVDiscovery
{
    public class PVServerInfo
    {
        /// <summary>
        /// This field is public and writable; the three-argument FormatPayload reads it at each
        /// call.
        /// </summary>
        public static int CurrentVersion = 1;

        public string IpAddress { get; private set; }

        public int Port { get; private set; }

        public string Payload { get; private set; }

        public int ProtocolVersion { get; private set; }

        public string ServerVersion { get; private set; }

        public string SubnetMask { get; private set; }

        public string Gateway { get; private set; }

        public PVServerInfo(string address, int port, string payload)
        {
            this.IpAddress = address;
            this.Port = port;
            this.Payload = payload;

            this.ParsePayload(payload);
        }

        private void ParsePayload(string payload)
        {
            // Empty fields are dropped before indexing, and absent trailing fields keep their
            // defaults. For example, "1;2.0" gives ProtocolVersion 1, ServerVersion "2.0", and a
            // null mask and gateway.
            var parts = payload.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            this.ProtocolVersion = this.Parse<int>(parts, 0);
            this.ServerVersion = this.Parse<string>(parts, 1);
            this.SubnetMask = this.Parse<string>(parts, 2);
            this.Gateway = this.Parse<string>(parts, 3);
        }

        private T Parse<T>(string[] items, int index)
        {
            // An index past the end, such as 3 with three items, returns default(T): 0 for int and
            // null for string. Text that is present but cannot be converted makes the converter
            // throw.
            if ((index < 0) || (index > (items.Length - 1)))
            {
                return default;
            }

            return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(items[index]);
        }

        public static string FormatPayload(int protocolVersion, Version serverVersion, string subnetMask,
            string gateway)
        {
            return $"{protocolVersion};{serverVersion};{subnetMask};{gateway}";
        }

        public static string FormatPayload(Version serverVersion, string subnetMask, string gateway) =>
            FormatPayload(CurrentVersion, serverVersion, subnetMask, gateway);
    }
}
