using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer to set default arguments for a <see cref="GetTemplateLocationStatement" />.
	/// </summary>
	public class GetTemplateLocationArgumentInitializer : StatementArgumentInitializerBase
	{
		/// <summary>
		///     Constructs a new instance of the class.
		/// </summary>
		///     This constructor simply passes all services to the base class.  This is required to ensure it can be instantiated
		///     and initialize the arguments with the <see cref="StatementArgumentInitializerAttribute" /> and over time, IoC
		///     configurations.
		/// </summary>
		/// <param name="languageService">
		///     The <see cref="ILanguageService" /> to use to fetch strings
		/// </param>
		/// <param name="logService">
		///     The <see cref="ILogService" />
		/// </param>
		public GetTemplateLocationArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		/// An unmatched name sets nothing, so an argument added to the statement gets no default
		/// from this method until a branch is added here.
		/// </summary>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			if (argumentName == "CameraNumber")
				instance.SetInputArgument("CameraNumber", 1);
			if (argumentName == "SettlingTime")
				instance.SetInputArgument("SettlingTime", 1000);
			// ResultIndex starts at 1 rather than 0, the same as in
			// GetVisionLocationArgumentInitializer.
			if (argumentName == "ResultIndex")
				instance.SetInputArgument("ResultIndex", 1);
			if (argumentName == "ScaleRange")
				instance.SetInputArgument("ScaleRange", 20.0);
			// The three minimum scores share 80.0 and are stored as doubles. Writing 80 would
			// store an int instead.
			if (argumentName == "MinimumAspectScore")
				instance.SetInputArgument("MinimumAspectScore", 80.0);
			if (argumentName == "MinimumHogScore")
				instance.SetInputArgument("MinimumHogScore", 80.0);
			if (argumentName == "MinimumColorScore")
				instance.SetInputArgument("MinimumColorScore", 80.0);
			if (argumentName == "RefineIfOccluded")
				instance.SetInputArgument("RefineIfOccluded", true);
		}
	}
}
