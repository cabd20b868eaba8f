namespace Ralvenia.Common.Core.License
{
    /// <summary>
    /// The licensed applications.
    /// </summary>
    public enum License
    {
        /// <summary>
        /// The numeric values are part of the licence encoding, so existing members must keep their
        /// numbers.
        /// </summary>
        RalveniaVisionApplication = 0,
        GuidanceDevelopmentApplication = 1,
        Spare1 = 2,
        Spare2 = 3
    }
}
