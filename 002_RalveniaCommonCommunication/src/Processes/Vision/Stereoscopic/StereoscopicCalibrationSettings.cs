/*
 * Holds the settings for a stereoscopic camera calibration: board geometry, camera-to-board
 * distance ranges, settling time, move mode, wrist axis, focus and sharpness checks, stereo
 * rotation angle and calibration version. Most setters go through UpdateValue, and several react
 * when it reports a change: choosing a preset board rewrites the four geometry values, and derived
 * flags for custom board, custom vision process and rotation-angle availability are re-announced.
 * Some setters clamp their input, and one rejects versions outside the supported list. Load and
 * Save move values between these fields and a settings service under fixed keys, and Load writes
 * most fields directly.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using System;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public class StereoscopicCalibrationSettings : VisionSettings
    {
        /// <summary>
        /// Holds the board geometry: rows and columns of the board grid plus two lengths on it.
        /// Choosing a preset board overwrites all four, and stored values are read back only for
        /// the Custom board.
        /// </summary>
        private int calibrationBoardRows;
        private int calibrationBoardColumns;
        private double calibrationBoardSquareDistance;
        private double fiducialSquareSize;
        /// <summary>
        /// Two camera-to-board distance bands: an optimal one (defaults 150 to 190) that by default
        /// lies inside a wider allowed one (defaults 120 to 230). Each bound is stored on its own,
        /// and no ordering is kept between them.
        /// </summary>
        private double optimalDistanceToTargetMin;
        private double optimalDistanceToTargetMax;
        private double distanceToTargetMin;
        private double distanceToTargetMax;
        /// <summary>
        /// When nothing is stored, Load defaults this to 90 for camera number 1 and to 0 for any
        /// other camera.
        /// </summary>
        private double minimumTargetClearance;
        private double extraSettlingTime;

        private StereoscopicCalibrationBoards selectedBoard;
        private StereoscopicCalibrationModes calibrationMode;
        private int wristAxis;
        private string clientVersionNumber;

        /// <summary>
        /// The sharpness measurement tool and process have no defaults here, and this class neither
        /// loads nor saves them.
        /// </summary>
        private VisionToolInstance sharpnessTool;
        private VisionProcess sharpnessProcess;

        /// <summary>
        /// The starting distance is an int, unlike the double distance bands, and defaults to 100.
        /// </summary>
        private int cameraToBoardStartingDistance;
        private bool stopProcessOnPoorFocus;
        private int minimumSharpness;

        private StereoscopicCalibrationCameraDirection cameraDirection;
        /// <summary>
        /// UseDefaultVisionProcess is the only stored flag for the vision process choice;
        /// UseCustomVisionProcess is its negation and has no field of its own.
        /// </summary>
        private bool useDefaultVisionProcess;

        /// <summary>
        /// Set only in the constructor, to 3, 6, 9 and 12. The getter returns this same array, not
        /// a copy.
        /// </summary>
        private int[] supportedStereoRotationAngles;
        private int stereoRotationAngle;

        /// <summary>
        /// CurrentCalibrationVersion values must belong to this list. It stays null until
        /// SupportedCalibrationVersions is assigned, so that property has to be set first.
        /// </summary>
        private int[] supportedCalibrationVersions;
        private int currentCalibrationVersion;

        /// <summary>
        /// Gets or sets the number of rows on the stereoscopic calibration board
        /// </summary>
        public int CalibrationBoardRows
        {
            get
            {
                return calibrationBoardRows;
            }
            set
            {
                UpdateValue(value, ref calibrationBoardRows, "CalibrationBoardRows");
            }
        }

        /// <summary>
        /// Gets or sets the number of columns on the stereoscopic calibration board
        /// </summary>
        public int CalibrationBoardColumns
        {
            get
            {
                return calibrationBoardColumns;
            }
            set
            {
                UpdateValue(value, ref calibrationBoardColumns, "CalibrationBoardColumns");
            }
        }

        /// <summary>
        /// Gets or sets the fiducial square size.
        /// </summary>
        /// <value>
        /// The fiducial square size.
        /// </value>
        public double FiducialSquareSize
        {
            get
            {
                return fiducialSquareSize;
            }
            set
            {
                UpdateValue(value, ref fiducialSquareSize, "FiducialSquareSize");
            }
        }

        /// <summary>
        /// Gets or sets the stereo calibration board square distance.
        /// </summary>
        public double CalibrationBoardSquareDistance
        {
            get
            {
                return calibrationBoardSquareDistance;
            }
            set
            {
                UpdateValue(value, ref calibrationBoardSquareDistance, "CalibrationBoardSquareDistance");
            }
        }

        /// <summary>
        /// Gets or sets the optimal distance from camera to board min.
        /// </summary>
        public double OptimalDistanceToTargetMin
        {
            get
            {
                return optimalDistanceToTargetMin;
            }
            set
            {
                UpdateValue(value, ref optimalDistanceToTargetMin, "OptimalDistanceToTargetMin");
            }
        }

        /// <summary>
        /// Gets or sets the optimal distance from camera to board max.
        /// </summary>
        public double OptimalDistanceToTargetMax
        {
            get
            {
                return optimalDistanceToTargetMax;
            }
            set
            {
                UpdateValue(value, ref optimalDistanceToTargetMax, "OptimalDistanceToTargetMax");
            }
        }

        /// <summary>
        /// Gets or sets the maximum distance from camera to board min.
        /// </summary>
        public double DistanceToTargetMin
        {
            get
            {
                return distanceToTargetMin;
            }
            set
            {
                UpdateValue(value, ref distanceToTargetMin, "DistanceToTargetMin");
            }
        }

        /// <summary>
        /// Gets or sets the maximum distance from camera to board max.
        /// </summary>
        public double DistanceToTargetMax
        {
            get
            {
                return distanceToTargetMax;
            }
            set
            {
                UpdateValue(value, ref distanceToTargetMax, "DistanceToTargetMax");
            }
        }

        public double MinimumTargetClearance
        {
            get
            {
                return minimumTargetClearance;
            }
            set
            {
                UpdateValue(value, ref minimumTargetClearance, "MinimumTargetClearance");
            }
        }

        public double ExtraSettlingTime
        {
            get
            {
                return extraSettlingTime;
            }
            set
            {
                // Clamps to the range 0 to 5000 before storing: -10 becomes 0, 8000 becomes 5000,
                // and 1000 is kept.
                var doubleValue = Math.Max(0, value);
                doubleValue = Math.Min(5000, doubleValue);

                UpdateValue(doubleValue, ref extraSettlingTime, "ExtraSettlingTime");
            }
        }

        /// <summary>
        /// Derived from SelectedBoard with no field behind it; the SelectedBoard setter announces
        /// its change.
        /// </summary>
        public bool IsCustomBoardSelected
        {
            get
            {
                return SelectedBoard == StereoscopicCalibrationBoards.Custom;
            }
        }

        /// <summary>
        /// Gets or sets the selected calibration board
        /// </summary>
        public StereoscopicCalibrationBoards SelectedBoard
        {
            get
            {
                return selectedBoard;
            }
            set
            {
                // The switch runs only on an actual change, so reassigning the current board keeps
                // any geometry edited since it was chosen.
                if (UpdateValue(value, ref selectedBoard, "SelectedBoard"))
                {
                    // Each preset writes through the public setters, so each geometry value that
                    // differs raises its own notification. Custom matches no case and keeps the
                    // current four values for editing.
                    switch (selectedBoard)
                    {
                        case StereoscopicCalibrationBoards.Board_11x17_small_squares:
                            CalibrationBoardRows = 18;
                            CalibrationBoardColumns = 28;
                            CalibrationBoardSquareDistance = 15.5;
                            FiducialSquareSize = 12.5;
                            break;
                        case StereoscopicCalibrationBoards.Board_8p5x11:
                            CalibrationBoardRows = 17;
                            CalibrationBoardColumns = 22;
                            CalibrationBoardSquareDistance = 12.8;
                            FiducialSquareSize = 10.3;
                            break;
                        case StereoscopicCalibrationBoards.Board_11x17_large_squares:
                            CalibrationBoardRows = 11;
                            CalibrationBoardColumns = 17;
                            CalibrationBoardSquareDistance = 25.65;
                            FiducialSquareSize = 21.22;
                            break;
                    }

                    // Update the custom board property flag.
                    OnPropertyChanged("IsCustomBoardSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets the method by which position adjustments are made during the calibration
        /// </summary>
        public StereoscopicCalibrationModes CalibrationMode
        {
            get
            {
                return calibrationMode;
            }
            set
            {
                UpdateValue(value, ref calibrationMode, "CalibrationMode");
            }
        }

        /// <summary>
        /// Gets or sets the axis where the camera is mounted to perform the calibration
        /// </summary>
        public int WristAxis
        {
            get
            {
                return wristAxis;
            }
            set
            {
                UpdateValue(value, ref wristAxis, "WristAxis");
            }
        }

        /// <summary>
        /// Gets or sets the vision calibration client version number.
        /// </summary>
        public string ClientVersionNumber
        {
            get
            {
                return clientVersionNumber;
            }
            set
            {
                UpdateValue(value, ref clientVersionNumber, "ClientVersionNumber");
            }
        }

        /// <summary>
        /// Gets or sets the vision process used for sharpness measurement.
        /// </summary>
        public VisionProcess SharpnessProcess
        {
            get
            {
                return sharpnessProcess;
            }
            set
            {
                UpdateValue(value, ref sharpnessProcess, "SharpnessProcess");
            }
        }

        /// <summary>
        /// Gets or sets the vision tool used for sharpness measurement.
        /// </summary>
        public VisionToolInstance SharpnessTool
        {
            get
            {
                return sharpnessTool;
            }
            set
            {
                UpdateValue(value, ref sharpnessTool, "SharpnessTool");
            }
        }

        public int CameraToBoardStartingDistance
        {
            get
            {
                return cameraToBoardStartingDistance;
            }
            set
            {
                UpdateValue(value, ref cameraToBoardStartingDistance, "CameraToBoardStartingDistance");
            }
        }

        public int MinimumSharpness
        {
            get { return minimumSharpness; }
            set
            {
                UpdateValue(value, ref minimumSharpness, "MinimumSharpness");
            }
        }

        public bool StopProcessOnPoorFocus
        {
            get { return stopProcessOnPoorFocus; }
            set
            {
                UpdateValue(value, ref stopProcessOnPoorFocus, "StopProcessOnPoorFocus");
            }
        }

        /// <summary>
        /// Gets and sets the value indicating whether the default vision process should be used.
        /// </summary>
        public bool UseDefaultVisionProcess
        {
            get
            {
                return useDefaultVisionProcess;
            }
            set
            {
                // UseCustomVisionProcess is computed from this flag, so its change is announced
                // together with this one.
                if (UpdateValue(value, ref useDefaultVisionProcess, "UseDefaultVisionProcess"))
                {
                    OnPropertyChanged("UseCustomVisionProcess");
                }
            }
        }

        /// <summary>
        /// Gets the value indicating whether a custom vision process should be used.
        /// </summary>
        public bool UseCustomVisionProcess
        {
            get
            {
                return !UseDefaultVisionProcess;
            }
        }

        public StereoscopicCalibrationCameraDirection CameraDirection
        {
            get
            {
                return cameraDirection;
            }
            set
            {
                UpdateValue(value, ref cameraDirection, "CameraDirection");
            }
        }

        /// <summary>
        /// Gets the value indicating whether stereo rotation angle can be set on the current version.
        /// </summary>
        public bool CanSetStereoRotationAngle
        {
            get
            {
                // Allowed from version 7 upward: version 6 gives false and 7 gives true. The
                // CurrentCalibrationVersion setter re-announces this flag.
                return CurrentCalibrationVersion >= 7;
            }
        }

        public int[] SupportedStereoRotationAngles
        {
            get
            {
                return supportedStereoRotationAngles;
            }
        }

        public int StereoRotationAngle
        {
            get
            {
                return stereoRotationAngle;
            }
            set
            {
                // Clamped to 3 through 12 but not snapped to the supported angles: 15 becomes 12,
                // 1 becomes 3, and 7 stays 7.
                int updatedValue = Math.Min(value, 12);
                updatedValue = Math.Max(updatedValue, 3);

                UpdateValue(updatedValue, ref stereoRotationAngle, "StereoRotationAngle");
            }
        }

        public int[] SupportedCalibrationVersions
        {
            get
            {
                return supportedCalibrationVersions;
            }
            set
            {
                // Assigning a new list does not recheck CurrentCalibrationVersion, which keeps its
                // value even when the new list lacks it.
                UpdateValue(value, ref supportedCalibrationVersions, "SupportedCalibrationVersions");
            }
        }

        public int CurrentCalibrationVersion
        {
            get
            {
                return currentCalibrationVersion;
            }
            set
            {
                // Values missing from SupportedCalibrationVersions are dropped without notice; for
                // example, 5 is ignored when the list holds 6 and 7. The lookup needs that list to
                // be assigned already.
                if (!supportedCalibrationVersions.Contains(value)) return;

                if (UpdateValue(value, ref currentCalibrationVersion, "CurrentCalibrationVersion"))
                {
                    OnPropertyChanged("CanSetStereoRotationAngle");
                }
            }
        }

        /// <summary>
        /// Stores the settings associated with the stereoscopic calibration process.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public StereoscopicCalibrationSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Initialize the settings to the default values.
            SelectedBoard = StereoscopicCalibrationBoards.Board_11x17_large_squares;
            // Fields assigned directly raise no change notifications. Apart from the board, these
            // defaults match the fallbacks Load uses: Load falls back to the small-square board,
            // while the constructor picks the large-square one. MinimumTargetClearance gets no
            // value here and starts at 0.
            optimalDistanceToTargetMin = 150;
            optimalDistanceToTargetMax = 190;
            distanceToTargetMin = 120;
            distanceToTargetMax = 230;
            extraSettlingTime = 1000;
            calibrationMode = StereoscopicCalibrationModes.DoubleMove;
            wristAxis = 4;
            // ClientVersionNumber has no stored key, so this text remains until other code assigns
            // a version.
            clientVersionNumber = "Unknown Version";
            cameraToBoardStartingDistance = 100;
            stopProcessOnPoorFocus = true;
            minimumSharpness = 20;
            cameraDirection = StereoscopicCalibrationCameraDirection.Forward;
            // Starts at 3, the lowest angle the StereoRotationAngle setter allows.
            stereoRotationAngle = 3;
            supportedStereoRotationAngles = new int[] { 3, 6, 9, 12 };
            // Set through the property last. The field starts false, so this assignment changes
            // it, and the setter also announces UseCustomVisionProcess.
            UseDefaultVisionProcess = true;
        }

        /// <summary>
        /// Loads the settings from the underlying storage.
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        public override void Load(ISettingsService settingsService)
        {
            // Load the base settings.
            base.Load(settingsService);

            // Load the selected calibration board.
            SelectedBoard = GetSetting(settingsService, "SelectedBoard", StereoscopicCalibrationBoards.Board_11x17_small_squares);

            // Check to see if the custom calibration board has been selected.
            if (selectedBoard == StereoscopicCalibrationBoards.Custom)
            {
                // Stored geometry is read only for the Custom board, falling back to 9 rows, 14
                // columns and 20.0 for each length. For a preset board, the SelectedBoard
                // assignment above has already supplied the geometry if the board changed, and the
                // stored values are not read.
                calibrationBoardRows = GetSetting(settingsService, "CalibrationBoardRows", 9);
                calibrationBoardColumns = GetSetting(settingsService, "CalibrationBoardColumns", 14);
                calibrationBoardSquareDistance = GetSetting(settingsService, "CalibrationBoardSquareDistance", 20.0);
                fiducialSquareSize = GetSetting(settingsService, "FiducialSquareSize", 20.0);
            }

            // From here on, loaded values go straight into fields, so none of them raises a
            // property-change notification.
            optimalDistanceToTargetMin = GetSetting(settingsService, "OptimalDistanceToTargetMin", 150.0);
            optimalDistanceToTargetMax = GetSetting(settingsService, "OptimalDistanceToTargetMax", 190.0);
            distanceToTargetMin = GetSetting(settingsService, "DistanceToTargetMin", 120.0);
            distanceToTargetMax = GetSetting(settingsService, "DistanceToTargetMax", 230.0);

            // The clearance fallback depends on the camera: camera number 1 gives 90 and any other
            // camera gives 0. Camera must already be set when Load runs, since its number is read
            // here.
            int minimumTargetClearanceDefaultingValue = 0;

            if (Camera.CameraNumber == 1)
            {
                minimumTargetClearanceDefaultingValue = 90;
            }

            // The explicit double type argument converts the int fallback to double, so the
            // setting is read as a double.
            minimumTargetClearance = GetSetting<double>(settingsService, "MinimumTargetClearance",
                minimumTargetClearanceDefaultingValue);

            // Stored in the field directly, so the 0 to 5000 clamp of the ExtraSettlingTime setter
            // does not apply to the loaded value.
            extraSettlingTime = GetSetting(settingsService, "ExtraSettlingTime", 1000.0);

            calibrationMode = GetSetting(settingsService, "CalibrationMode", StereoscopicCalibrationModes.DoubleMove);
            wristAxis = GetSetting(settingsService, "WristAxis", 4);

            cameraToBoardStartingDistance = GetSetting(settingsService, "CameraToBoardStartingDistance", 100);
            stopProcessOnPoorFocus = GetSetting(settingsService, "StopProcessOnPoorFocus", true);
            minimumSharpness = GetSetting(settingsService, "MinimumSharpness", 20);
            // Loaded into the field, so UseCustomVisionProcess is not re-announced here.
            useDefaultVisionProcess = GetSetting(settingsService, "UseDefaultVisionProcess", true);
        }

        /// <summary>
        /// Saves the settings to the underlying storage.
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        public override void Save(ISettingsService settingsService)
        {
            // Save the base settings.
            base.Save(settingsService);

            // Save the calibration settings.
            SetSetting(settingsService, "SelectedBoard", SelectedBoard);

            // Geometry is written for every board, presets included, although Load reads these
            // keys back only when the board is Custom.
            SetSetting(settingsService, "CalibrationBoardRows", calibrationBoardRows);
            SetSetting(settingsService, "CalibrationBoardColumns", calibrationBoardColumns);
            SetSetting(settingsService, "CalibrationBoardSquareDistance", calibrationBoardSquareDistance);

            SetSetting(settingsService, "OptimalDistanceToTargetMin", optimalDistanceToTargetMin);
            SetSetting(settingsService, "OptimalDistanceToTargetMax", optimalDistanceToTargetMax);
            SetSetting(settingsService, "DistanceToTargetMin", distanceToTargetMin);
            SetSetting(settingsService, "DistanceToTargetMax", distanceToTargetMax);

            // Both values are written as currently held, so a camera-based clearance default
            // chosen in Load becomes a stored value after the first save.
            SetSetting(settingsService, "MinimumTargetClearance", minimumTargetClearance);
            SetSetting(settingsService, "ExtraSettlingTime", extraSettlingTime);

            // Save the stereo calibration board settings.
            SetSetting(settingsService, "FiducialSquareSize", FiducialSquareSize);

            SetSetting(settingsService, "CalibrationMode", CalibrationMode);
            SetSetting(settingsService, "WristAxis", WristAxis);

            SetSetting(settingsService, "CameraToBoardStartingDistance", CameraToBoardStartingDistance);
            SetSetting(settingsService, "StopProcessOnPoorFocus", StopProcessOnPoorFocus);
            SetSetting(settingsService, "MinimumSharpness", MinimumSharpness);
            // ClientVersionNumber, CameraDirection, StereoRotationAngle, the calibration versions,
            // and the sharpness process and tool are not among the saved keys, and Load does not
            // read them either.
            SetSetting(settingsService, "UseDefaultVisionProcess", UseDefaultVisionProcess);
        }
    }
}
