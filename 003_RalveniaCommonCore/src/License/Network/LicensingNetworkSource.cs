/*
 * Lists Ethernet and wireless adapters by name with their physical addresses stored as
 * length-prefixed byte arrays; GetAddress looks one up by name and FormatNetworkAddress turns such
 * an array into a dash-separated string. The adapter list is read from the operating system again
 * on every call, so results follow adapters being added or removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Core.License.Network
{
    public class LicensingNetworkSource : ILicensingNetworkSource
    {
        private readonly ILogSource logSource;

        public LicensingNetworkSource(ILogService logService)
        {
            logSource = logService.GetLogSource(nameof(LicensingNetworkSource));
        }

        public string[] GetNames()
        {
            return ExtractNetworkInformation().Keys.ToArray();
        }

        public byte[] GetAddress(string name)
        {
            // When the name is not found the result is a single zero byte, which reads as a
            // zero-length address, so FormatNetworkAddress turns it into an empty string.
            byte[] result = new byte[1];

            //matching by description didn't work inside vm our description is VMware Accelerated AMD PCNet Adapter
            //but we have a network card with a matching label of VMware Accelerated AMD PCNet Adapter #2
            //which gives us the same result.
            //MS security update kept the network names so decided to match on name since guids change.
            Dictionary<string, byte[]> networkInformation = ExtractNetworkInformation();
            if (networkInformation.ContainsKey(name))
            {
                result = networkInformation[name];
            }
            else
            {
                logSource.Log(LogLevel.Warning, "License: Network adapter not found");
            }

            return result;
        }

        public string FormatNetworkAddress(byte[] address)
        {
            string result = "";
            // address[0] is the byte count; each byte is written in decimal, padded to at least
            // two digits, so {3, 0, 17, 200} gives "00-17-200".
            if (address[0] > 0)
            {
                result = address[1].ToString();
                if (result.Length < 2)
                {
                    result = "0" + result;
                }
                int num2 = address[0];
                for (int i = 2; i <= num2; i++)

                {
                    string str2 = address[i].ToString();
                    if (str2.Length < 2)
                    {
                        str2 = "0" + str2;
                    }
                    result = result + "-" + str2;
                }
            }
            return result;
        }

        private Dictionary<string, byte[]> ExtractNetworkInformation()
        {
            Dictionary<string, byte[]> networks = new Dictionary<string, byte[]>();

            foreach (var adaptor in NetworkInterface.GetAllNetworkInterfaces().Where(adaptor =>
                adaptor.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                adaptor.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
            {
                string name = adaptor.Name;

                byte[] addressBytes = adaptor.GetPhysicalAddress().GetAddressBytes();
                byte[] bytes2 = new byte[addressBytes.Length + 1];
                // The count prefix is one byte, so a 6-byte address becomes a 7-byte array
                // starting with 6.
                bytes2[0] = (byte)addressBytes.Length;
                int num2 = addressBytes.Length;
                for (int i = 1; i <= num2; i++)
                {
                    bytes2[i] = addressBytes[i - 1];
                }

                // Dictionary.Add throws ArgumentException if two matching adapters report the same
                // name.
                networks.Add(name, bytes2);
            }
            return networks;
        }
    }
}
