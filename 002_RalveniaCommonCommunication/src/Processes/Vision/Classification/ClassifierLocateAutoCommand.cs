using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.RobotComm;
using System.Threading;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
    /// <summary>
    ///   A task that executes the classifier add sample task by using the vision
    ///   engine vision application to run a vision process by using the vision engine trigger
    ///   method.  This uses the Robot's vision calibration interface to run the process.
    /// </summary>
    internal class ClassifierLocateAutoCommand : ClassifierCommandBase
    {
        #region Fields

        /// <summary>
        /// Kept again here because the base class field is private.
        /// </summary>
        private readonly IRobotVisionCalibrationService robotCommService;

        #endregion

        #region Constructors

        public ClassifierLocateAutoCommand(ILogService logService,
                                           IVisionEngineClientService communicationService,
                                           IRobotVisionCalibrationService robotCommService,
                                           ClassifierTrainSettings settings)
            : base(logService, communicationService, robotCommService, settings)
        {
            this.robotCommService = robotCommService;
        }

        #endregion

        #region Overrides

        protected override void OnExecute()
        {
            InitializeSettings();
            // The sample type and other inputs travel through the settings pushed by
            // InitializeSettings, which must run first.
            robotCommService.AddClassifierSample(); // Can't send parameter directly due to command signature
            // Blocks the background thread until the robot reports it has finished, polling every
            // 100 ms.
            while (robotCommService.IsRunning)
            {                        
                Thread.Sleep(100);
            }
        }        

        #endregion
    }
}
