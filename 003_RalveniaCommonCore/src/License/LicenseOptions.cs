namespace Ralvenia.Common.Core.License
{
    /// <summary>
    /// The options that can be licensed.
    /// </summary>
    public enum LicenseOptions
    {
        /// <summary>
        /// Numbering starts at 1 and differs from License, so the two enums cannot be cast into
        /// each other.
        /// </summary>
        GuidanceDevelopment = 1,
        RalveniaVision = 2,
        PrecseVisionMulti = 3
    }
}
