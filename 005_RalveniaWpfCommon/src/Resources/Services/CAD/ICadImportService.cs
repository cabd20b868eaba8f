using Ralvenia.Common.Communication.Drawing.Display;
using System;

namespace Ralvenia.Wpf.Common.Resources.Services.CAD
{
	/// <summary>
	/// Represents a service for performing CAD imports.
	/// </summary>
	public interface ICadImportService
	{
		/// <summary>
		/// Starts the import process.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		void StartConvert(CadImportParameters parameters);

		/// <summary>
		/// Cancels the given import request.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		void Cancel(CadImportParameters parameters);

		/// <summary>
		/// Determines if the import is in progress.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <returns>True if in progress.</returns>
		Boolean IsProcessing(CadImportParameters parameters);

		/// <summary>
		/// Waits for the import to finish.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <param name="timeout">The number of milliseconds to wait.</param>
		/// <returns>True if the service finished, false if timed out or not found.</returns>
		Boolean Wait(CadImportParameters parameters, Int32 timeout = 60000);
	}
}
