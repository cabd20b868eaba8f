/*
 * Holds the robot locate calibration options as change-notifying properties, shared by the wizard
 * steps and LocateAutoCommand. Setters go through UpdateValue and raise follow-on notifications
 * for derived properties such as IsDualFiducialMode. Initialize reloads the persisted options from
 * the settings service and writes the fields directly. Record saves them back. The located target
 * position and its defined flag are neither loaded nor saved.
 */
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate
{
	internal class LocateCalibrationSettings : RobotToCameraCalibrationSettings
	{
		private bool useStereoCalibration = false;

		private GplTransform visionTargetPosition;
		private bool isVisionTargetPositionDefined;

		private FiducialMode fiducialMode;
		private int aruco1Number;
		private int aruco2Number;
		private double distanceBetweenArucos;
		private double optimalDistanceToTarget;

		public bool UseStereoCalibration
		{
			get { return useStereoCalibration; }
			set { UpdateValue(value, ref useStereoCalibration, nameof(UseStereoCalibration)); }
		}

		/// <summary>
		/// Inverse view of UseStereoCalibration. Setting it flips the stereo flag, which notifies
		/// its own change, and then notifies this property as well.
		/// </summary>
		public bool UseAreaCalibration
		{
			get { return !UseStereoCalibration; }
			set 
			{ 
				UseStereoCalibration = !value;
				OnPropertyChanged(nameof(UseAreaCalibration));
			}
		}

		public FiducialMode FiducialMode
		{
			get { return fiducialMode; }
			set 
			{ 
				// UpdateValue's result gates the extra notification, so IsDualFiducialMode is
				// re-raised only when UpdateValue returns true.
				if (UpdateValue(value, ref fiducialMode, nameof(FiducialMode))) 
				{
					OnPropertyChanged(nameof(IsDualFiducialMode));
				}
			}
		}

		public bool IsDualFiducialMode 
		{ 
			get { return FiducialMode == FiducialMode.Aruco1And2; } 
		}

		public int Aruco1Number
		{
			get { return aruco1Number; }
			set { UpdateValue(value, ref aruco1Number, nameof(Aruco1Number)); }
		}

		public int Aruco2Number
		{
			get { return aruco2Number; }
			set { UpdateValue(value, ref aruco2Number, nameof(Aruco2Number)); }
		}

		public double DistanceBetweenArucos
		{
			get { return distanceBetweenArucos; }
			set { UpdateValue(value, ref distanceBetweenArucos, nameof(DistanceBetweenArucos)); }
		}

		public double OptimalDistanceToTarget
		{
			get { return optimalDistanceToTarget; }
			set { UpdateValue(value, ref optimalDistanceToTarget, nameof(OptimalDistanceToTarget)); }
		}

		public bool IsVisionTargetPositionDefined
		{
			get { return isVisionTargetPositionDefined; }
			set { UpdateValue(value, ref isVisionTargetPositionDefined, nameof(IsVisionTargetPositionDefined)); }
		}

		public GplTransform VisionTargetPosition
		{
			get { return visionTargetPosition; }
			set
			{
				// Any accepted change marks the position as defined. Nothing shown sets the flag
				// back to false, and the constructor's default position bypasses this setter, so
				// the flag starts false.
				if (UpdateValue(value, ref visionTargetPosition, nameof(VisionTargetPosition)))
				{
					IsVisionTargetPositionDefined = true;
				}
			}
		}

		public LocateCalibrationSettings(ILanguageService languageService, ILogService logService, ISettingsService settingsService)
			: base(languageService, logService, settingsService)
		{
			visionTargetPosition = new GplTransform();

			aruco1Number = 1;
			aruco2Number = 2;
			distanceBetweenArucos = 63.0;
			optimalDistanceToTarget = 150.0;

			fiducialMode = FiducialMode.Aruco1And2;
		}

		/// <inheritdoc/>
		public override void Initialize()
		{
			base.Initialize();

			// The fallback here is true, unlike the false field initializer, so a store with no
			// saved value starts in stereo mode after Initialize.
			useStereoCalibration = this.GetSetting(nameof(UseStereoCalibration), true);

			// Fields are assigned directly, so no change notifications are raised while loading.
			fiducialMode = this.GetSetting(nameof(FiducialMode), FiducialMode.Aruco1And2);
			aruco1Number = this.GetSetting(nameof(Aruco1Number), 1);
			aruco2Number = this.GetSetting(nameof(Aruco2Number), 2);
			distanceBetweenArucos = this.GetSetting(nameof(DistanceBetweenArucos), 63.0);
			optimalDistanceToTarget = this.GetSetting(nameof(OptimalDistanceToTarget), 150.0);
		}

		/// <inheritdoc/>
		public override void Record()
		{
			base.Record();

			this.SetSetting(nameof(UseStereoCalibration), UseStereoCalibration);

			this.SetSetting(nameof(FiducialMode), FiducialMode);
			this.SetSetting(nameof(Aruco1Number), Aruco1Number);
			this.SetSetting(nameof(Aruco2Number), Aruco2Number);
			this.SetSetting(nameof(DistanceBetweenArucos), DistanceBetweenArucos);
			this.SetSetting(nameof(OptimalDistanceToTarget), OptimalDistanceToTarget);
		}
	}
}
