/*
 * Holds the settings of the teach-offset step: teach or test mode, J5 gripper open and close
 * positions, the located target, the pick position, the offset between them, and approach options.
 * IsTeach/IsTest and ContinueTesting/StopTesting are inverse views of one field each, and both
 * names are notified together when it changes. Load and Save persist a subset of the values
 * through ISettingsService, with defaults matching the constructor.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.TeachOffset
{
    public class TeachOffsetSettings : VisionLocationSettings
    {
        #region Private Fields

        private bool isTeach;

        private bool useJ5Gripper;
        private double j5OpenPosition;
        private double j5ClosePosition;

        private GplTransform visionTargetPosition;
        private GplTransform pickPosition;
        private GplTransform offset;

        private bool isVisionTargetPositionDefined;
        private bool continueTesting;
        private double approachHeight;
        private bool toolZApproach;
        private GplLocation cachePosition;

        #endregion

        #region Public Properties

        public bool IsTeach
        {
            get { return isTeach; }
            // IsTest has no field of its own, so its change must be raised here or bindings to
            // IsTest would go stale.
            set { if (UpdateValue<bool>(value, ref isTeach, "IsTeach")) OnPropertyChanged("IsTest"); }
        }

        public bool IsTest
        {
            get { return !IsTeach; }
            set { IsTeach = !value; }
        }

        public bool UseJ5Gripper
        {
            get { return useJ5Gripper; }
            set { UpdateValue<bool>(value, ref useJ5Gripper, "UseJ5Gripper"); }
        }

        public double J5OpenPosition
        {
            get { return j5OpenPosition; }
            set { UpdateValue<double>(value, ref j5OpenPosition, "J5OpenPosition"); }
        }

        public double J5ClosePosition
        {
            get { return j5ClosePosition; }
            set { UpdateValue<double>(value, ref j5ClosePosition, "J5ClosePosition"); }
        }

        public bool IsVisionTargetPositionDefined
        {
            get { return isVisionTargetPositionDefined; }
            set { UpdateValue<bool>(value, ref isVisionTargetPositionDefined, "IsVisionTargetPositionDefined"); }
        }

        /// <summary>
        /// Unlike the other properties, this setter always stores the value, marks the position
        /// defined and notifies, even when the same value is assigned again.
        /// </summary>
        public GplTransform VisionTargetPosition
        {
            get { return visionTargetPosition; }
            set
            {
                visionTargetPosition = value;
                IsVisionTargetPositionDefined = true;
                OnPropertyChanged("VisionTargetPosition");
            }
        }

        /// <summary>
        /// True only when the pick position exists and all of X, Y and Z are non-zero, so a
        /// position with any coordinate exactly 0 counts as undefined.
        /// </summary>
        public bool IsPickPositionDefined
        {
            get
            {
                GplTransform position = this.PickPosition;
                return (position != null) && ((position.X != 0) && (position.Y != 0) && (position.Z != 0));
            }
        }

        public GplTransform PickPosition
        {
            get { return pickPosition; }
            // IsPickPositionDefined is computed, so its notification is raised here whenever
            // PickPosition actually changes.
            set { if (UpdateValue<GplTransform>(value, ref pickPosition, "PickPosition")) OnPropertyChanged("IsPickPositionDefined"); }
        }

        public GplTransform Offset
        {
            get { return offset; }
            set { UpdateValue<GplTransform>(value, ref offset, "Offset"); }
        }

        public bool ContinueTesting
        {
            get { return continueTesting; }
            set { if (UpdateValue<bool>(value, ref continueTesting, "ContinueTesting")) OnPropertyChanged("StopTesting"); }
        }

        public bool StopTesting
        {
            get { return !ContinueTesting; }
            set { ContinueTesting = !value; }
        }

        public double ApproachHeight
        {
            get { return this.approachHeight; }
            set { UpdateValue<double>(value, ref approachHeight, "ApproachHeight"); }
        }

        public bool ToolZApproach
        {
            get { return this.toolZApproach; }
            set { UpdateValue<bool>(value, ref toolZApproach, "ToolZApproach"); }
        }

        public GplLocation CachePosition
        {
            get { return this.cachePosition; }
            set { UpdateValue<GplLocation>(value, ref cachePosition, "CachePosition"); }
        }

        #endregion

        #region Constructor

        public TeachOffsetSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Defaults: teach mode, J5 gripper on with open 132.0 and close 121.0, empty
            // transforms, approach height 125.0 and no tool-Z approach. Load uses the same values
            // when a key is missing.
            isTeach = true;

            useJ5Gripper = true;
            j5OpenPosition = 132.0;
            j5ClosePosition = 121.0;

            visionTargetPosition = new GplTransform();
            pickPosition = new GplTransform();
            offset = new GplTransform();
            toolZApproach = false;
            approachHeight = 125.0;
        }

        #endregion

        #region ISettings Implementation

        public override void Load(ISettingsService settingsService)
        {
            base.Load(settingsService);

            // IsTeach and UseStereoCalibration are assigned through their properties and raise
            // change notifications. The other values below are written to fields directly, so
            // bindings do not see those changes.
            IsTeach = this.GetSetting<bool>(settingsService, "IsTeach", true);

            useJ5Gripper = this.GetSetting<bool>(settingsService, "UseJ5Gripper", true);
            j5OpenPosition = this.GetSetting<double>(settingsService, "J5OpenPosition", 132.0);
            j5ClosePosition = this.GetSetting<double>(settingsService, "J5ClosePosition", 121.0);

            UseStereoCalibration = this.GetSetting<bool>(settingsService, "UseStereoCalibration", true);
            approachHeight = this.GetSetting<double>(settingsService, "ApproachHeight", 125.0);
            toolZApproach = this.GetSetting<bool>(settingsService, "ToolZApproach", false);
        }

        public override void Save(ISettingsService settingsService)
        {
            base.Save(settingsService);

            this.SetSetting<bool>(settingsService, "IsTeach", IsTeach);

            this.SetSetting<bool>(settingsService, "UseJ5Gripper", UseJ5Gripper);
            this.SetSetting<double>(settingsService, "J5OpenPosition", j5OpenPosition);
            this.SetSetting<double>(settingsService, "J5ClosePosition", j5ClosePosition);

            this.SetSetting<double>(settingsService, "ApproachHeight", ApproachHeight);
            this.SetSetting<bool>(settingsService, "ToolZApproach", ToolZApproach);
            // FixedZHeight is a base-class setting but is stored together with this step's values.
            this.SetSetting<double>(settingsService, "FixedZHeight", FixedZHeight);
        }

        #endregion
    }
}
