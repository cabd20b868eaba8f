using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
	/// <summary>
	///     Argument initializer to set default arguments for a <see cref="GetStereoLocationStatement" />.
	/// </summary>
	public class GetStereoLocationArgumentInitializer : StatementArgumentInitializerBase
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
		public GetStereoLocationArgumentInitializer(ILanguageService languageService, ILogService logService) : base(
			languageService, logService)
		{
		}

		/// <summary>
		/// Blank lines split the checks into groups, but each check is independent and only the
		/// branch matching argumentName runs.
		/// </summary>
		protected override void OnInitialize(StatementInstance instance, string argumentName)
		{
			if (argumentName == "CameraNumber")
				instance.SetInputArgument("CameraNumber", 1);
			// The two marker ids default to different values, 2 and 3.
			if (argumentName == "Aruco1")
				instance.SetInputArgument("Aruco1", 2);
			if (argumentName == "Aruco2")
				instance.SetInputArgument("Aruco2", 3);
			// DistanceBetweenArucos is stored as a double (63.0), while OptimumDistanceToTarget
			// below is an int (150).
			if (argumentName == "DistanceBetweenArucos")
				instance.SetInputArgument("DistanceBetweenArucos", 63.0);

			// Settling time defaults to 250 here, a quarter of the 1000 the other vision
			// initializers use.
			if (argumentName == "SettlingTime")
				instance.SetInputArgument("SettlingTime", 250);

			if (argumentName == "OptionalWindowScaleFactor")
				instance.SetInputArgument("OptionalWindowScaleFactor", 1.0);

			// Both retry counts default to 7 and are set separately, so changing one leaves the
			// other as it is.
			if (argumentName == "MaxArucoRetryCount")
				instance.SetInputArgument("MaxArucoRetryCount", 7);

			if (argumentName == "MaxTargetRetryCount")
				instance.SetInputArgument("MaxTargetRetryCount", 7);

			if (argumentName == "CalculateOptimumDistanceToTarget")
				instance.SetInputArgument("CalculateOptimumDistanceToTarget", true);

			if (argumentName == "OptimumDistanceToTarget")
				instance.SetInputArgument("OptimumDistanceToTarget", 150);

			if (argumentName == "DistanceError")
				instance.SetInputArgument("DistanceError", 2.0);

			if (argumentName == "FiducialMode")
				instance.SetInputArgument<FiducialMode>("FiducialMode", FiducialMode.Double);

			// WristAxis defaults to the int -1 rather than zero.
			if (argumentName == "WristAxis")
				instance.SetInputArgument("WristAxis", -1);
		}
	}
}
