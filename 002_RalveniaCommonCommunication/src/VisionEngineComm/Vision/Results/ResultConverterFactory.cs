using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.VisionEngineComm.Vision.Results
{
    /// <summary>
    /// Keeps one <see cref="ResultConverter"/> per tool type, so the displayed columns chosen for a
    /// type apply to every tool of it. Region markers come from the tool's ROI properties.
    /// </summary>
    public class ResultConverterFactory : IResultConverterFactory
    {
        #region Members

        /// <summary>Length in millimetres of the axes drawn at a found position.</summary>
        private const double AxisMarkerLength = 10.0;

        /// <summary>Tool properties that move or reshape the region of interest.</summary>
        private static readonly string[] RoiPropertyNames =
            { "xpos", "ypos", "angle", "width", "height", "length", "radius", "angularsize", "searchradiusrange", "relativetoolname" };

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        /// <summary>
        /// Passed on to the ROI marker lookup, which reads the current tool instances through it.
        /// </summary>
        private readonly Func<VisionToolInstance[]> visionToolInstanceFinder;
        /// <summary>
        /// Keyed by tool type name, ignoring case.
        /// </summary>
        private readonly Dictionary<string, ResultConverter> converters = new Dictionary<string, ResultConverter>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Constructor

        public ResultConverterFactory(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.visionToolInstanceFinder = visionToolInstanceFinder;
        }

        #endregion

        #region IResultConverterFactory

        /// <summary>Axes at the found position and angle; none for a tool that locates nothing.</summary>
        public MarkerBase[] GetMarkers(VisionToolInstance toolInstance, VisionExecutionResult result)
        {
            // A missing result or a tool that cannot be linked gives an empty array rather than
            // null.
            if (result == null || !toolInstance.IsToolLinkable())
                return new MarkerBase[0];

            return new MarkerBase[]
            {
                new AxisReferenceMarker(this.languageService, this.logService, toolInstance.InstanceName, result.XPosition, result.YPosition, result.ThetaPosition, AxisMarkerLength, DisplayColor.Green),
            };
        }

        public RoiMarkerBase GetRoiMarker(VisionToolInstance toolInstance)
        {
            return RoiMarkerBase.FindMarker(this.languageService, this.logService, this.visionToolInstanceFinder, toolInstance);
        }

        /// <summary>The converters edit nothing beyond the region of interest.</summary>
        public MarkerBase[] GetAdditionalEditMarkers(VisionToolInstance toolInstance)
        {
            return new MarkerBase[0];
        }

        public string[] GetResultColumnNames(VisionToolInstance toolInstance)
        {
            // The converter is shared per type, so this returns the columns last set for any tool
            // of that type.
            return this.GetConverter(toolInstance).GetDisplayedColumnNames();
        }

        public string GetResultValue(VisionToolInstance toolInstance, VisionExecutionResult result, string resultName)
        {
            return this.GetConverter(toolInstance).GetValue(result, resultName);
        }

        public string GetResultDescription(VisionToolInstance toolInstance, string resultName)
        {
            return this.GetConverter(toolInstance).GetDescription(resultName);
        }

        public string GetAPIAccessInformation(VisionToolInstance toolInstance, string resultName)
        {
            return this.GetConverter(toolInstance).GetAccessInformation(toolInstance, resultName);
        }

        public bool CheckRoiReset(VisionToolInstance toolInstance, VisionToolInstanceProperty property)
        {
            // A null property never resets the ROI; names are matched ignoring case.
            return property != null && RoiPropertyNames.Contains(property.PropertyName, StringComparer.OrdinalIgnoreCase);
        }

        public string[] GetAllResultsColumnsAvailable(VisionToolInstance toolInstance)
        {
            return this.GetConverter(toolInstance).GetAllColumnNames();
        }

        public void SetResultsDisplay(string[] names, VisionToolInstance toolInstance)
        {
            // This changes the columns for every tool of the same type, not just this instance.
            this.GetConverter(toolInstance).SetDisplayedColumns(names);
        }

        #endregion

        private ResultConverter GetConverter(VisionToolInstance toolInstance)
        {
            // The lock keeps two threads from both adding the same type; a second Add with that
            // key would throw.
            lock (this.converters)
            {
                if (!this.converters.TryGetValue(toolInstance.TypeName, out ResultConverter converter))
                {
                    // The linkable flag comes from the first tool of this type that is seen, and
                    // later tools reuse it.
                    converter = new ResultConverter(this.languageService, toolInstance.IsToolLinkable());
                    this.converters.Add(toolInstance.TypeName, converter);
                }

                return converter;
            }
        }
    }
}
