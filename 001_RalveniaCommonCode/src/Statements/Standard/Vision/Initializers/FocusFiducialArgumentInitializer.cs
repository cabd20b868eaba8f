using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer to set default arguments for a <see cref="FocusFiducialStatement" />.
	/// </summary>
	public class FocusFiducialArgumentInitializer : StatementArgumentInitializerBase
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
		public FocusFiducialArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		/// Runs once per argument name. The names are distinct, so at most one branch applies and
		/// the order of the checks does not matter.
		/// </summary>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			if (argumentName == "SettlingTime")
				instance.SetInputArgument("SettlingTime", 1000);
			if (argumentName == "ArucoNumber")
				instance.SetInputArgument("ArucoNumber", -1);
			if (argumentName == "CameraNumber")
				instance.SetInputArgument("CameraNumber", 1);
			if (argumentName == "MaximumIterations")
				instance.SetInputArgument("MaximumIterations", 10);
			// The 100.0 literal stores a double. The other numeric defaults here are int, so
			// changing a literal's form changes the stored type.
			if (argumentName == "SearchWindowSize")
				instance.SetInputArgument("SearchWindowSize", 100.0);
			if (argumentName == "UpdateLocation")
				instance.SetInputArgument("UpdateLocation", false);
			// Uses -1 rather than zero, like ArucoNumber.
			if (argumentName == "SharpnessThreshold")
				instance.SetInputArgument("SharpnessThreshold", -1);
		}
	}
}
