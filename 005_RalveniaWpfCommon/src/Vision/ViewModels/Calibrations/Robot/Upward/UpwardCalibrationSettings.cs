using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward
{
    #region Class

    /// <summary>
    /// The <see cref="UpwardCalibrationSettings" /> class defines all the properties to save/load calibration settings.
    /// </summary>
    internal class UpwardCalibrationSettings : RobotToCameraCalibrationSettings
    {
        #region Fields

        // Fields (Private)
        private int vacuumSignalNumber;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the vacuum signal number.
        /// </summary>
        /// <value>The vacuum signal number.</value>
        public int VacuumSignalNumber
        {
            get => this.vacuumSignalNumber;
            // Changes go through UpdateValue, with nameof keeping the passed name in step with the
            // property.
            set => UpdateValue(value, ref this.vacuumSignalNumber, nameof(this.VacuumSignalNumber));
        }

        #endregion

        #region Constructors, Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpwardCalibrationSettings"/> class.
        /// </summary>
        /// <param name="languageService">The <see cref="ILanguageService" />.</param>
        /// <param name="logService">The <see cref="ILogService" />.</param>
        /// <param name="settingsService">The <see cref="ISettingsService" />.</param>
        public UpwardCalibrationSettings(ILanguageService languageService, ILogService logService, ISettingsService settingsService)
            : base(languageService, logService, settingsService)
        {
        }

        #endregion

        #region Methods

        #region Overrides

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Call parent method
            base.Initialize();

            // Writes the field directly instead of going through VacuumSignalNumber, so loading
            // does not pass through UpdateValue. The default of 13 is what GetSetting is given for
            // this key; it runs after the base settings are loaded.
            this.vacuumSignalNumber = this.GetSetting("VacuumSignalNumber", 13);
        }

        /// <summary>
        /// Records this  instance.
        /// </summary>
        public override void Record()
        {
            // Call parent method
            base.Record();

            // The key must match the one read in Initialize, or a saved number would never be
            // loaded back.
            this.SetSetting("VacuumSignalNumber", this.vacuumSignalNumber);
        }

        #endregion

        #endregion
    }

    #endregion
}
