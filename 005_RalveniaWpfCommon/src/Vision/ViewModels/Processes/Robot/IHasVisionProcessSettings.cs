using Ralvenia.Common.Communication.Processes.Vision;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot
{
    /// <summary>
    /// Defines a contract to expose the process vision settings.
    /// </summary>
    internal interface IHasVisionProcessSettings
    {
        /// <summary>
        /// Gets the vision location settings used by the process.
        /// </summary>
        VisionLocationSettings VisionSettings { get; }
    }
}
