namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Defines a contract for the general prompt service.
    /// </summary>
    public interface IPromptService
    {
        /// <summary>
        /// Selects the directory.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="directoryName">Name of the selected directory.</param>
        /// <returns><see langword="true" /> if directory is selected; otherwise, <see langword="false" />.</returns>
        bool SelectDirectory(string title, out string directoryName);

        /// <summary>
        /// Lets the user pick one or more files. filters and filterExtensions are paired by index,
        /// so they must have the same length. The result holds one entry unless allowMultiple is
        /// true.
        /// </summary>
        bool SelectFile(string title, string[] filters, string[] filterExtensions, string defaultExtension, bool allowMultiple, out string[] fileName);

        /// <summary>
        /// Lets the user pick a file to write. The filters follow the same index pairing as in
        /// SelectFile.
        /// </summary>
        bool SelectOutputFile(string title, string[] filters, string[] filterExtensions, string defaultExtension, string defaultFileName, out string fileName);
    }
}
