using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Help
{
	/// <summary>
	/// Represents a help service.
	/// </summary>
	public interface IHelpService
	{
		/// <summary>
		/// Shows the root help.
		/// </summary>
		void ShowHelp();

		/// <summary>
		/// Shows the help for the specified keyword.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		void ShowKeywordHelp(String keyword);
	}
}
