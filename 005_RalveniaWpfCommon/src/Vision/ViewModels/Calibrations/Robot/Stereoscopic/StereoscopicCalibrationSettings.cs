/*
 * Holds the stereoscopic calibration options on top of the robot-to-camera settings: J5 gripper
 * use and open position, calibration board geometry, target distance range, clearance and extra
 * settling time. Choosing a named board overwrites rows, columns, square distance and fiducial
 * size with its preset, while the Custom board keeps whatever values are present. Initialize loads
 * the values through GetSetting after the base settings, and Record writes them back through
 * SetSetting, so the key strings in both methods must match.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Controllers.Handlers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic
{
	internal class StereoscopicCalibrationSettings : RobotToCameraCalibrationSettings
	{
    #region Fields

    private bool useJ5Gripper;
		private double j5OpenPosition;

		private int calibrationBoardRows;
		private int calibrationBoardColumns;
		private double calibrationBoardSquareDistance;
		private double fiducialSquareSize;

		private double optimalDistanceToTargetMin;
		private double optimalDistanceToTargetMax;
		private double minimumTargetClearance;

		private StereoscopicCalibrationBoards selectedBoard;

    private double extraSettlingTime;

    #endregion

    #region Properties

    public int CalibrationBoardRows
    {
      get { return calibrationBoardRows; }
      set
      { UpdateValue(value, ref calibrationBoardRows, nameof(CalibrationBoardRows)); }
    }

    public int CalibrationBoardColumns
    {
      get { return calibrationBoardColumns; }
      set
      { UpdateValue(value, ref calibrationBoardColumns, nameof(CalibrationBoardColumns)); }
    }

		public double FiducialSquareSize
		{
			get { return fiducialSquareSize; }
			set
			{ UpdateValue(value, ref fiducialSquareSize, nameof(FiducialSquareSize)); }
		}

		public double CalibrationBoardSquareDistance
    {
      get { return calibrationBoardSquareDistance; }
      set
      { UpdateValue(value, ref calibrationBoardSquareDistance, nameof(CalibrationBoardSquareDistance)); }
    }

    public double OptimalDistanceToTargetMin
    {
      get { return optimalDistanceToTargetMin; }
      set
      { UpdateValue(value, ref optimalDistanceToTargetMin, nameof(OptimalDistanceToTargetMin)); }
    }

		public double OptimalDistanceToTargetMax
		{
			get { return optimalDistanceToTargetMax; }
			set
			{ UpdateValue(value, ref optimalDistanceToTargetMax, nameof(OptimalDistanceToTargetMax)); }
		}

		public double MinimumTargetClearance
		{
			get { return minimumTargetClearance; }
			set
			{ UpdateValue(value, ref minimumTargetClearance, nameof(MinimumTargetClearance)); }
		}

		public double ExtraSettlingTime
		{
			get { return extraSettlingTime; }
			set
			{
				// Clamps to the range 0 to 5000 before storing, so 7000 becomes 5000 and -10
				// becomes 0.
				double boundedValue = Math.Max(0, value);
				boundedValue = Math.Min(5000, boundedValue);
				UpdateValue(boundedValue, ref extraSettlingTime,
				  nameof(ExtraSettlingTime));
			}
		}

		public bool UseJ5Gripper
		{
			get { return useJ5Gripper; }
			set
			{ UpdateValue(value, ref useJ5Gripper, nameof(UseJ5Gripper)); }
		}

		public double J5OpenPosition
		{
			get { return j5OpenPosition; }
			set
			{ UpdateValue(value, ref j5OpenPosition, nameof(J5OpenPosition)); }
		}

		/// <summary>
		/// Computed from SelectedBoard without a field of its own, so the SelectedBoard setter
		/// raises its change notification by hand.
		/// </summary>
		public bool IsCustomBoardSelected => SelectedBoard == StereoscopicCalibrationBoards.Custom;

		public StereoscopicCalibrationBoards SelectedBoard
		{
			get { return selectedBoard; }
			set
			{
				// The presets are applied only when UpdateValue returns true for the new board, so
				// re-assigning the current board leaves edited dimensions alone.
				if (UpdateValue(value, ref selectedBoard, nameof(SelectedBoard)))
				{
					switch (selectedBoard)
					{
						// Each preset goes through the public setters, so every dimension raises
						// its own change notification.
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

					// Custom matches no case, so the previous board's dimensions remain as the
					// starting point.
					OnPropertyChanged(nameof(IsCustomBoardSelected));
				}
			}
		}


    #endregion

    #region Constructors

    public StereoscopicCalibrationSettings(ILanguageService languageService, ILogService logService, Core.Settings.ISettingsService settingsService)
      : base(languageService, logService, settingsService)
    {
      useJ5Gripper = true;
      j5OpenPosition = 132;

      // Set through the property rather than the field so the large-squares preset fills the board
      // dimensions at construction.
      SelectedBoard = StereoscopicCalibrationBoards.Board_11x17_large_squares;

      // minimumTargetClearance is not set here and stays 0 until Initialize runs.
      optimalDistanceToTargetMin = 150;
      optimalDistanceToTargetMax = 190;
      extraSettlingTime = 1000;
    }

    #endregion

    #region Methods

    public override void Initialize()
    {
      base.Initialize();

      // Direct field writes here raise no change notifications, unlike SelectedBoard below, which
      // goes through its setter.
      useJ5Gripper = GetSetting("UseJ5Gripper", true);
      j5OpenPosition = GetSetting("J5OpenPosition", 132.0);

      // The default here is the small-squares board, unlike the constructor's large-squares board,
      // and a stored named board that differs from the current one reapplies its preset.
      SelectedBoard = GetSetting("SelectedBoard", StereoscopicCalibrationBoards.Board_11x17_small_squares);

			// Only a Custom board reads stored dimensions, with defaults of 9 rows, 14 columns,
			// 20.0 spacing and 20.0 fiducial size.
			if (selectedBoard == StereoscopicCalibrationBoards.Custom)
			{
				calibrationBoardRows = GetSetting("CalibrationBoardRows", 9);
				calibrationBoardColumns = GetSetting("CalibrationBoardColumns", 14);
				calibrationBoardSquareDistance = GetSetting("CalibrationBoardSquareDistance", 20.0);
        fiducialSquareSize = GetSetting("FiducialSquareSize", 20.0);
      }

      optimalDistanceToTargetMin = GetSetting("OptimalDistanceToTargetMin", 150.0);
			optimalDistanceToTargetMax = GetSetting("OptimalDistanceToTargetMax", 190.0);

      // Camera number 1 defaults to a clearance of 90 and any other camera to 0, and the int is
      // cast to double to match the field.
      int defaultMinimumTargetClearance = (Camera.CameraNumber == 1) ? 90 : 0;
			minimumTargetClearance = GetSetting("MinimumTargetClearance", (double)defaultMinimumTargetClearance);

      extraSettlingTime = GetSetting("ExtraSettlingTime", 1000.0);
    }

    public override void Record()
    {
      // Board dimensions are written for every board, not only Custom, but Initialize reads them
      // back only for Custom.
      base.Record();

      SetSetting("UseJ5Gripper", UseJ5Gripper);
      SetSetting("J5OpenPosition", j5OpenPosition);
      SetSetting("SelectedBoard", SelectedBoard);
      SetSetting("CalibrationBoardRows", calibrationBoardRows);
      SetSetting("CalibrationBoardColumns", calibrationBoardColumns);
      SetSetting("CalibrationBoardSquareDistance", calibrationBoardSquareDistance);

			SetSetting("OptimalDistanceToTargetMin", optimalDistanceToTargetMin);
			SetSetting("OptimalDistanceToTargetMax", optimalDistanceToTargetMax);
			SetSetting("MinimumTargetClearance", minimumTargetClearance);

      SetSetting("ExtraSettlingTime", extraSettlingTime);

			SetSetting("FiducialSquareSize", FiducialSquareSize);
		}

    #endregion
  }
}
