namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
	/// <summary>
	/// Represents the scope of a find / replace operation.
	/// </summary>
	public enum FindReplaceScope
	{
		/// <summary>
		/// The selected document.
		/// </summary>
		SelectedDocument,
		
		/// <summary>
		/// The selected project.
		/// </summary>
		SelectedProject,
		
		/// <summary>
		/// Memory.
		/// </summary>
		Memory,
		
		/// <summary>
		/// Flash.
		/// </summary>
		Flash,

		/// <summary>
		/// Local (files on disk).
		/// </summary>
		Local,

		/// <summary>
		/// All.
		/// </summary>
		All
	}
}
