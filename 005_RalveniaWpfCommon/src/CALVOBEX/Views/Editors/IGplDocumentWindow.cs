namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors
{
	/// <summary>
	/// Represents a GPL based document window.
	/// </summary>
	public interface IGplDocumentWindow
	{
		/// <summary>
		/// Saves the file document to persistent cache
		/// </summary>
		void SaveToCache();
	}
}
