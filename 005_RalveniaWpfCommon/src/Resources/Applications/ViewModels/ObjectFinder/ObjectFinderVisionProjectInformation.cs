/*
 * Holds the names and camera that identify one vision project setup. That is a project name and an
 * original project name, the camera, an acquisition tool, and a tool and process pair for each of
 * the fiducial and object location stages. Each value is set once by the constructor and has a
 * private setter, so code outside the class can only read it.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder
{
    internal class ObjectFinderVisionProjectInformation
    {
        public string ProjectName { get; private set; }

        public string OriginalProjectName { get; private set; }

        public RemoteCamera Camera { get; private set; }

        public string AcquisitionTool { get; private set; }

        public string FiducialTool { get; private set; }

        public string FiducialProcess { get; private set; }

        public string ObjectLocationTool { get; private set; }

        public string ObjectLocationProcess { get; private set; }

        /// <summary>
        /// Stores every argument as given with no checks, so null names or a null camera are kept.
        /// </summary>
        public ObjectFinderVisionProjectInformation(string originalProjectName, string projectName, RemoteCamera camera, string acquisitionTool, string fiducialTool, 
            string fiducialProcess, string objectLocationTool, string objectLocationProcess)
        {
            OriginalProjectName = originalProjectName;
            ProjectName = projectName;
            Camera = camera;
            AcquisitionTool = acquisitionTool;
            FiducialTool = fiducialTool;
            FiducialProcess = fiducialProcess;
            ObjectLocationTool = objectLocationTool;
            ObjectLocationProcess = objectLocationProcess;
        }
    }
}
