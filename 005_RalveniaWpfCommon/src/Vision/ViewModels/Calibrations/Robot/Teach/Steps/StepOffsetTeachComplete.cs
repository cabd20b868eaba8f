using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    /// <summary>
    /// Final step of both tails. In teach mode, entering it derives and stores the offset from the
    /// pick position and the located target.
    /// </summary>
    internal class StepOffsetTeachComplete : Robot.Steps.StepBase
    {
        #region Member Variables

        // Settings
        private readonly OffsetTeachCalibrationSettings settings;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepOffsetTeachComplete(ILanguageService languageService,
                               ILogService logService,
                               OffsetTeachCalibrationSettings settings)
            : base(languageService, logService, "StepOffsetTeachCompleteTemplate")
        {
            // Initialize member variables
            this.settings = settings;
            this.IsPreviousAvailable = true;
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_Complete_Title");
            this.TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_Complete_Instructions");
            this.Details = Translate("PV_Step_Complete_OffsetTeach");
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden to perform updates on this step when it is selected.
        /// </summary>
        protected override void OnSelected()
        {
            // Test mode leaves the offset unchanged. Only teach mode writes Settings.Offset.
            if (this.settings.IsTeach)
            {
                // Compute the new offset based on the pick target and vision target (T * V * O = T * V'' ---> O = -V * T)
                GplTransform pickPosition = this.settings.PickPosition;
                GplTransform visionTarget = this.settings.VisionTargetPosition;
                // Runs every time the step is selected. Going back and returning recomputes the
                // offset from the current PickPosition and VisionTargetPosition.
                this.settings.Offset = -visionTarget * pickPosition;
            }
        }

        #endregion
    }
}
