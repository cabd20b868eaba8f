namespace Ralvenia.Common.Core.License.Storage
{
    /// <summary>
    /// Reads license information from a storage source.
    /// </summary>
    public interface ILicenseStorageService
    {
        /// <summary>
        /// Gets a string value from the specified path from the store.
        /// </summary>
        /// <param name="path">The path to the information in the store.</param>
        /// <param name="name">The name of the entry.</param>
        /// <param name="value">The out value.</param>
        bool GetStringInfo(string path, string name, ref string value);

        /// <summary>
        /// Puts a string value into the a specified path in the store.
        /// </summary>
        /// <param name="path">The path in the store.</param>
        /// <param name="name">The name of the entry.</param>
        /// <param name="value">The value.</param>
        void PutStringInfo(string path, string name, string value);

        /// <summary>
        /// Gets a binary value from the specified path from the store.
        /// </summary>
        /// <param name="path">The path to the information in the store.</param>
        /// <param name="name">The name of the entry.</param>
        /// <param name="value">The value.</param>
        bool GetBinaryInfo2(string path, string name, ref byte[] value);

        /// <summary>
        /// Puts a binary value into the a specified path in the store.
        /// </summary>
        /// <param name="path">The path in the store.</param>
        /// <param name="name">The name of the entry.</param>
        /// <param name="value">The value.</param>
        void PutBinaryInfo2(string path, string name, byte[] value);

        /// <summary>
        /// Gets an array of subentry paths inside the specified path.
        /// </summary>
        /// <param name="path">The path to scan for entries. If empty or null string, the roots of the tree are returned.</param>
        string[] GetSubEntries(string path);

        /// <summary>
        /// Gets the Product ID from the CODEGEN.BIN if it exists. Zeroed bytes are returned if not.
        /// </summary>
        /// <param name="product">The product ID.</param>
        /// <returns>True if the file exists and is readable.</returns>
        bool ReadProductID(out byte[] product);
    }
}
