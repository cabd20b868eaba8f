namespace Ralvenia.Common.Core.Protection
{
    /// <summary>
    /// Describes a service capable of protecting a file against reverse engineering.
    /// </summary>
    public interface IProtectionService
    {
        /// <summary>
        /// Protects the specified file.
        /// </summary>
        /// <param name="unprotectedFileName">The unprotected file name.</param>
        /// <param name="protectedFileName">The protected file name.</param>
        /// <param name="password">The password to enable unprotection.</param>
        /// <param name="fileDescription">Description stored in the file.</param>
        void Protect(string unprotectedFileName, string protectedFileName, string password, string fileDescription);

        /// <summary>
        /// Unprotects the specified file.
        /// </summary>
        /// <param name="protectedFileName">The protected file.</param>
        /// <param name="unrprotectedFileName">The unrprotected file name.</param>
        /// <param name="password">The password.</param>
        void Unprotect(string protectedFileName, string unrprotectedFileName, string password);

        /// <summary>
        /// Gets the file description.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="originalFileName">The original file name.</param>
        void GetProtectedFileDetails(string protectedFileName, out string description, out string originalFileName);
    }
}
