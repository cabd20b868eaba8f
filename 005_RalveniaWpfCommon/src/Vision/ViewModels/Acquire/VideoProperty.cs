using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Acquire
{
    /// <summary>
    /// Slider view of one ranged video property of a vision tool (gain, exposure, ...). A change
    /// of the value or of the auto mode is handed to the owner's update callback, which applies
    /// it on the server.
    /// </summary>
    public class VideoProperty : PropertyNotifierBase
    {
        /// <summary>The value the server takes to set the property automatically.</summary>
        public const string AutoValue = "Auto";

        private readonly Action<VideoProperty> propertyUpdated;
        private double currentValue;
        private bool isAutoSet;

        public VisionToolInstanceProperty Property { get; private set; }

        public string DisplayName => Property.DisplayName;

        public double MinValue => Property.MinValue;

        public double MaxValue => Property.MaxValue;

        public bool CanAutoSet => Property.CanAutoSet;

        public double CurrentValue
        {
            get => currentValue;
            set
            {
                if (UpdateValue(value, ref currentValue))
                    propertyUpdated?.Invoke(this);
            }
        }

        public bool IsAutoSet
        {
            get => isAutoSet;
            set
            {
                if (UpdateValue(value, ref isAutoSet))
                    propertyUpdated?.Invoke(this);
            }
        }

        public VideoProperty(ILanguageService languageService, ILogService logService, VisionToolInstanceProperty property, Action<VideoProperty> propertyUpdated)
            : base(languageService, logService)
        {
            Property = property;
            this.propertyUpdated = propertyUpdated;
            isAutoSet = string.Equals(property.CurrentValueAsString, AutoValue, StringComparison.OrdinalIgnoreCase);
            currentValue = property.CurrentValueAsDouble;
        }
    }
}
