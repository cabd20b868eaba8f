/*
 * Holds the state of the calibration manager: the two observable file lists filled by scanning,
 * and at most one selected file across both lists. Selecting a file on one side clears the
 * selection on the other side, so each copy command has a defined source. The folder constants
 * give the destination folders used by the transfer command on the controller and on the vision
 * server.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.Calibration
{
    public class CalibrationManagerSettings : ProcessSettings
    {
        #region Public Constants

        /// <summary>
        /// Remote folder on the controller that receives calibration files and their ".info" files.
        /// </summary>
        public const string ControllerFolder = "/flash/pv/";
        /// <summary>
        /// Folder on the vision server that receives calibration files over FTP.
        /// </summary>
        public const string VisionFolder = "/Calibrations/";

        #endregion

        #region Private Fields

        private CalibrationFileInfo selectedControllerCalibration;
        private CalibrationFileInfo selectedVisionServerCalibration;

        #endregion

        #region Public Properties

        public ExtendedObservableCollection<CalibrationFileInfo> ControllerCalibrationFiles { get; private set; }

        public ExtendedObservableCollection<CalibrationFileInfo> VisionServerCalibrationFiles { get; private set; }

        public CalibrationFileInfo SelectedControllerCalibration
        {
            get { return selectedControllerCalibration; }
            // A non-null selection on the controller side clears the vision-server selection.
            // Clearing back to null leaves the other side untouched, so the mutual reset stops
            // after one step instead of recursing.
            set
            {
                if (UpdateValue<CalibrationFileInfo>(value, ref selectedControllerCalibration, "SelectedControllerCalibration"))
                {
                    if (selectedControllerCalibration != null)
                        SelectedVisionServerCalibration = null;
                }
            }
        }

        public CalibrationFileInfo SelectedVisionServerCalibration
        {
            get { return selectedVisionServerCalibration; }
            // Mirror of SelectedControllerCalibration: selecting a vision-server file clears the
            // controller selection, which then disables the copy-to-vision-server command.
            set
            {
                if (UpdateValue<CalibrationFileInfo>(value, ref selectedVisionServerCalibration, "SelectedVisionServerCalibration"))
                {
                    if (selectedVisionServerCalibration != null)
                        SelectedControllerCalibration = null;
                }
            }
        }

        #endregion

        #region Constructor

        public CalibrationManagerSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            ControllerCalibrationFiles = new ExtendedObservableCollection<CalibrationFileInfo>();
            VisionServerCalibrationFiles = new ExtendedObservableCollection<CalibrationFileInfo>();
        }

        #endregion
    }
}
