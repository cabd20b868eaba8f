/*
 * Holds the three taught points and the calculated frame for FrameTeachProcess, raising change
 * notifications through UpdateValue under the property names that the process matches in
 * SettingChanged.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Robot.FrameTeach
{
    public class FrameTeachSettings : ProcessSettings
    {
        private GplTransform originLocation;
        public GplTransform OriginLocation
        {
            get { return originLocation; }
            // The string passed to UpdateValue must stay equal to the property name, since
            // FrameTeachProcess compares against these literals to reset IsComplete.
            set { UpdateValue(value, ref originLocation, "OriginLocation"); }
        }

        private GplTransform xLocation;
        public GplTransform XLocation
        {
            get { return xLocation; }
            set { UpdateValue(value, ref xLocation, "XLocation"); }
        }

        private GplTransform yLocation;
        public GplTransform YLocation
        {
            get { return yLocation; }
            set { UpdateValue(value, ref yLocation, "YLocation"); }
        }

        private GplTransform calculatedLocation;
        public GplTransform CalculatedLocation
        {
            get { return calculatedLocation; }
            set { UpdateValue(value, ref calculatedLocation, "CalculatedLocation"); }
        }

        /// <summary>
        /// The three points start as default-constructed transforms, which CanCalculateFrame treats
        /// as unrecorded. CalculatedLocation stays null until a frame is calculated.
        /// </summary>
        public FrameTeachSettings(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            originLocation = new GplTransform();
            xLocation = new GplTransform();
            yLocation = new GplTransform();
        }
    }
}
