using Ralvenia.Common.Communication.Managers.DataLogs;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
	/// <summary>
	/// Represents a service for managing data log display settings.
	/// </summary>
	public interface IDataLogDisplaySettingsService
	{
		/// <summary>
		/// Registers the display settings with the service.
		/// </summary>
		/// <param name="displaySettings">The display settings.</param>
		void Register(DataLogDisplaySettings displaySettings);

		/// <summary>
		/// Gets the associated display setting for the data log.
		/// </summary>
		/// <param name="source">The data log source.</param>
		/// <param name="dataLog">The data log.</param>
		/// <param name="displaySettings">The display settings.</param>
		/// <returns>True if found</returns>
		bool GetDisplaySettings(DataLogSource source, DataLog dataLog, out DataLogDisplaySettings displaySettings);
	}
}
