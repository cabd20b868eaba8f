namespace Ralvenia.Common.Core.License
{
    /// <summary>
    /// Defines the operations a service capable of reading and writing licenses must implement.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Gets the license key for the specified options for the passed license.
        /// </summary>
        /// <param name="license">License that is required.</param>
        /// <param name="options">Options that are required.</param>
        /// <returns>A <see cref="ILicenseKey"/> within appropriate length bounds for the product.</returns>
        ILicenseKey GetLicenseKey(License license, LicenseOptions[] options);

        /// <summary>
        /// Gets an array of the available network names for the network the computer is connected to.
        /// </summary>
        string[] GetNetworkNames();
    }
}
