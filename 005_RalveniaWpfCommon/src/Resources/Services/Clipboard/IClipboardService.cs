using Ralvenia.Common.Code.Statements.Instances;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Services.Clipboard
{
	/// <summary>
	/// Represents a service for managing the clipboard.
	/// </summary>
	public interface IClipboardService : INotifyPropertyChanged
	{
		/// <summary>
		/// True if any statements.
		/// </summary>
		bool AnyStatements { get; }

		/// <summary>
		/// Copies the statements to the clipboard.
		/// </summary>
		/// <param name="statements">The statements.</param>
		void CopyToClipboard(IEnumerable<StatementInstance> statements);

		/// <summary>
		/// Gets the clipboard statements.
		/// </summary>
		/// <returns>The set of cloned statements stored on the clipboard.</returns>
		StatementInstance[] GetClipboardStatements();
	}
}
