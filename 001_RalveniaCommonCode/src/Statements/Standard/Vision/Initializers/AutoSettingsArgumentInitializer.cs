using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer for the "Auto Settings" statement.
	/// </summary>
	public class AutoSettingsArgumentInitializer : StatementArgumentInitializerBase
	{
		/// <summary>
		///     Constructs a new instance of the class
		/// </summary>
		///     Default constructor that simply passes all services to the base class.  This ensures it can be successfully registered using the <see cref="StatementArgumentInitializerAttribute" />
		/// <param name="languageService"></param>
		///         The <see cref="ILanguageService" />
		/// <param name="logService"></param>
		///         The <see cref="ILogService" />
		public AutoSettingsArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		///     Initialize argument default values
		/// </summary>
		/// <param
		///     name="instance">
		///     The instance to initialize
		/// </param>
		/// <param
		///     name="argumentName">
		///     The name of the argument being initialized
		/// </param>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			// Each name check is a case-sensitive ordinal string comparison, so it must match the
			// declared argument name exactly. Any other name falls through and leaves the argument
			// untouched.
			if (argumentName == "CameraNumber")
				instance.SetInputArgument("CameraNumber", 1);
			if (argumentName == "GainThreshold")
				instance.SetInputArgument("GainThreshold", 100);
			// Contrast defaults higher than gain, 140 against 100. Both are stored as int because
			// the literals have no decimal point.
			if (argumentName == "ContrastThreshold")
				instance.SetInputArgument("ContrastThreshold", 140);
		}
	}
}
