/*
 * Describes one scan camera by name, alias, camera number, type and a list of resolution names,
 * with the settable values routed through UpdateValue. The constructor turns an out-of-range
 * resolution index into 0 and sets both desired and current resolution from it. IsConfigured is
 * false only when the camera number is -1.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    public class ScanCamera : PropertyNotifierBase
    {
        public string Name { get; private set; }
        private string alias;
        public string Alias
        {
            get { return alias; }
            set { UpdateValue(value, ref alias, nameof(Alias)); }
        }
        private bool isConfigured;
        public bool IsConfigured
        {
            get { return isConfigured; }
            set
            {
                // IsNotConfigured is computed, so its change is announced only when UpdateValue
                // returns true for IsConfigured.
                if (UpdateValue(value, ref isConfigured, nameof(IsConfigured)))
                {
                    OnPropertyChanged(nameof(IsNotConfigured));
                }
            }
        }
        public bool IsNotConfigured { get { return !IsConfigured; } }
        private int cameraNumber;
        public int CameraNumber
        {
            get { return cameraNumber; }
            set { UpdateValue(value, ref cameraNumber, nameof(CameraNumber)); }
        }
        public string Type { get; private set; }
        public string[] Resolutions { get; private set; }
        public string CurrentResolution { get; private set; }
        private string desiredResolution;
        public string DesiredResolution
        {
            get { return desiredResolution; }
            set { UpdateValue(value, ref desiredResolution, nameof(DesiredResolution)); }
        }
        /// <summary>
        /// Gives -1 when DesiredResolution is not one of Resolutions, which can happen because
        /// DesiredResolution accepts any string.
        /// </summary>
        public int ResolutionIndex { get { return System.Array.IndexOf(Resolutions, DesiredResolution); } }

        public ScanCamera(ILanguageService languageService, ILogService logService, string name, string alias, int cameraNumber, string type, string[] resolutions, int resolutionIndex) : base(languageService, logService)
        {
            Name = name;
            Alias = alias;
            CameraNumber = cameraNumber;
            Type = type;
            Resolutions = resolutions;
            // E.g. index 5 with three resolutions becomes 0; resolutions must be non-empty, since
            // an entry is then read.
            if (resolutionIndex < 0 || resolutionIndex >= resolutions.Length)
                resolutionIndex = 0;
            DesiredResolution = resolutions[resolutionIndex];
            // CurrentResolution has a private setter and is only assigned here, so it keeps the
            // starting resolution while DesiredResolution changes.
            CurrentResolution = DesiredResolution;
            IsConfigured = cameraNumber != -1;
        }
    }
}
