using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>Raised when a tool has new results.</summary>
    public class ResultsDetectedArguments : EventArgs
    {
        public string ToolName { get; private set; }
        public VisionExecutionResult[] Results { get; private set; }

        public ResultsDetectedArguments(string toolName, VisionExecutionResult[] results)
        {
            this.ToolName = toolName;
            // The array is stored as given, so changes the raiser later makes to it are seen by
            // every handler.
            this.Results = results;
        }
    }

    /// <summary>Raised when a camera has a new image.</summary>
    public class ImageUpdatedArguments : EventArgs
    {
        public RemoteCamera Camera { get; private set; }

        public ImageUpdatedArguments(RemoteCamera camera)
        {
            // Handlers get the camera instance itself, not a copy of its image.
            this.Camera = camera;
        }
    }
}
