using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
	/// <summary>
	/// Represents a provider of find results.
	/// </summary>
	public interface IFindProvider
	{
		/// <summary>
		/// Determines if the provider can handle the specified settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>True if can handle.</returns>
		bool CanProcess(FindReplaceSettings settings);

		/// <summary>
		/// Determines if the provider is active.
		/// </summary>
		/// <returns>True if active.</returns>
		bool IsActive();

		/// <summary>
		/// Clears the position.
		/// </summary>
		void ClearPosition();

		/// <summary>
		/// Finds all results for the specified settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>The result.</returns>
		FindResultBase[] FindAll(FindReplaceSettings settings);

		/// <summary>
		/// Finds the next documentPosition in the document.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>The result, or null, if not found.</returns>
		FindResultBase FindNext(FindReplaceSettings settings);

		/// <summary>
		/// Determines if the provider can handle the specified document documentPosition.
		/// </summary>
		/// <param name="documentPosition">The documentPosition.</param>
		/// <returns>True if can.</returns>
		bool CanHandlePosition(FindDocumentPositionBase documentPosition);

		/// <summary>
		/// Applies the specified documentPosition.
		/// </summary>
		/// <param name="documentPosition">The documentPosition.</param>
		void ApplyPosition(FindDocumentPositionBase documentPosition);

		/// <summary>
		/// Sorts the results such that replace can occur from first to last without using offsets.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <returns>The sorted results.</returns>
		FindResultBase[] SortForReplace(FindResultBase[] results);
	}
}
