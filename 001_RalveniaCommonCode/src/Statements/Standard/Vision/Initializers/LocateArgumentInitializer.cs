using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer to set defaults on the locate statement.
	/// </summary>
	public class LocateArgumentInitializer : StatementArgumentInitializerBase
	{
		/// <summary>
		///     Constructor that passes all required arguments to the base class.
		/// </summary>
		/// <param name="languageService">
		///     An <see cref="ILanguageService" /> to use to fetch strings
		/// </param>
		/// <param name="logService">
		///     An <see cref="ILogService" /> to use for logging
		/// </param>
		public LocateArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		///     Initialize argument values
		/// </summary>
		/// <param
		///     name="instance">
		///     The <see cref="StatementInstance" /> whose argument is being initialized.
		/// </param>
		/// <param
		///     name="argumentName">
		///     The argument to initialize
		/// </param>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			// This is the same single default as in the read barcode and classify check
			// initializers. Each holds its own literal, so changing 1000 here does not change
			// theirs. Other argument names are ignored.
			if (argumentName == "SettlingTime")
				instance.SetInputArgument("SettlingTime", 1000);
		}
	}
}
