/*
 * Extends the shared vision-location settings with the target position found by a locate run and a
 * flag that records whether one has been found. The flag becomes true the first time a changed
 * position is assigned and is never reset here.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.LocateTarget
{
    public class LocateTargetSettings : VisionLocationSettings
    {
        #region Private Fields

        private bool isVisionTargetPositionDefined;
        private GplTransform visionTargetPosition;

        #endregion

        #region Public Properties

        public bool IsVisionTargetPositionDefined
        {
            get { return isVisionTargetPositionDefined; }
            set { UpdateValue<bool>(value, ref isVisionTargetPositionDefined, "IsVisionTargetPositionDefined"); }
        }

        public GplTransform VisionTargetPosition
        {
            get { return visionTargetPosition; }
            // Assigning a value equal to the stored one raises nothing and leaves the flag alone.
            set { if (UpdateValue<GplTransform>(value, ref visionTargetPosition, "VisionTargetPosition")) IsVisionTargetPositionDefined = true; }
        }

        #endregion

        #region Constructor

        public LocateTargetSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Starts with an empty transform without setting the defined flag, so the initial
            // value does not count as a found position.
            visionTargetPosition = new GplTransform();
        }

        #endregion
    }
}
