using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer to set default arguments for a <see cref="GetVisionLocationStatement" />.
	/// </summary>
	public class GetVisionLocationArgumentInitializer : StatementArgumentInitializerBase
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
		public GetVisionLocationArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		/// Only the camera and result index get defaults, both 1, the same as in the template
		/// initializer. The name checks are case-sensitive, and every other name sets nothing here.
		/// </summary>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			if (argumentName == "CameraNumber")
				instance.SetInputArgument("CameraNumber", 1);
			if (argumentName == "ResultIndex")
				instance.SetInputArgument("ResultIndex", 1);
		}
	}
}
