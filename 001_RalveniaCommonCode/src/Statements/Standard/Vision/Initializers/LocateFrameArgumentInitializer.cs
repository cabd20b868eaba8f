/*
 * Supplies integer defaults for a vision statement's input arguments as each is initialized:
 * camera 1, settling time 750 and optimum distance to target 150.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Initializers
{
  public class LocateFrameArgumentInitializer : StatementArgumentInitializerBase
  {
    public LocateFrameArgumentInitializer(
      ILanguageService languageService,
      ILogService logService) : base(languageService, logService)
    {
    }

    /// <summary>
    /// Runs for one argument name at a time and sets only the matching default; any other name
    /// leaves the instance unchanged.
    /// </summary>
    protected override void OnInitialize(StatementInstance instance, string argumentName)
    {
      if (argumentName == "CameraNumber")
      {
        instance.SetInputArgument<int>("CameraNumber", 1);
      }

      if (argumentName == "SettlingTime")
      {
        instance.SetInputArgument<int>("SettlingTime", 750);
      }

      if (argumentName == "OptimumDistanceToTarget")
      {
        instance.SetInputArgument<int>("OptimumDistanceToTarget", 150);
      }
    }
  }
}
