namespace Ralvenia.Common.Core.Protection
{
    /// <summary>
    /// Defines the failure reasons for a protection initialisation, <seealso cref="IProtectionService.GetProtectedFileDetails"/>.
    /// </summary>
    public enum ProtectionFailureCode
    {
        /// <summary>
        /// The file is too short to be valid.
        /// </summary>
        FileTooShort,
        /// <summary>
        /// The protected file is in an invalid format.
        /// </summary>
        InvalidProtectedFileFormat,
        /// <summary>
        /// The protected file is corrupted.
        /// </summary>
        CorruptedFile,
        /// <summary>
        /// The version of the protected file format is not supported.
        /// </summary>
        UnsupportedVersion,
        /// <summary>
        /// The password does not match.
        /// </summary>
        PasswordDoesNotMatch,
        /// <summary>
        /// The file cannot be decoded.
        /// </summary>
        CannotDecodeFile
    }
}
