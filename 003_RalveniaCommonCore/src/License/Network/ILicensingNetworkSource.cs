namespace Ralvenia.Common.Core.License.Network
{
    /// <summary>
    /// Describes a service that can resolve network names and addresses.
    /// </summary>
    public interface ILicensingNetworkSource
    {
        /// <summary>
        /// Gets the names of all the available networks.
        /// </summary>
        string[] GetNames();

        /// <summary>
        /// Translates a network name into a physical address.
        /// </summary>
        /// <param name="name">The friendly name.</param>
        /// <returns>The physical address - can be null.</returns>
        byte[] GetAddress(string name);

        /// <summary>
        /// Formats a network address into a uniform readable string.
        /// </summary>
        /// <param name="address">The network address.</param>
        /// <returns>The formatted physical address -can be empty if the address is invalid.</returns>
        string FormatNetworkAddress(byte[] address);
    }
}
