namespace Ralvenia.Wpf.Common.Resources.Services.Localizer
{
	/// <summary>
	/// Represents a service for performing localization.
	/// </summary>
	public interface ILocalizerService
	{
		/// <summary>
		/// Initializes localization.
		/// </summary>
		void Initialize();
	}
}
