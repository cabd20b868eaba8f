using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// A vision tool of the loaded vision project: its type, camera, properties and last results.
    /// </summary>
    public class VisionToolInstance : PropertyNotifierBase
    {
        /// <summary>Length of the axes drawn at each result.</summary>
        private const double AxisMarkerLength = 10.0;

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private VisionExecutionResult[] results = new VisionExecutionResult[0];
        private int resultsCounter;
        private int cameraNumber;
        private bool resultsDisplayControlAllowed = true;

        public string InstanceName { get; private set; }

        public string TypeName { get; private set; }

        public int CameraNumber
        {
            get { return this.cameraNumber; }
            set { this.UpdateValue(value, ref this.cameraNumber, "CameraNumber"); }
        }

        public ExtendedObservableCollection<VisionToolInstanceProperty> Properties { get; private set; }

        /// <summary>Whether the user may choose which of the tool's results are shown; allowed by default.</summary>
        public bool ResultsDisplayControlAllowed
        {
            get { return this.resultsDisplayControlAllowed; }
            set { this.UpdateValue(value, ref this.resultsDisplayControlAllowed, "ResultsDisplayControlAllowed"); }
        }

        /// <summary>The results of the tool's last run.</summary>
        public VisionExecutionResult[] Results
        {
            get { return this.results; }
            set
            {
                this.results = value ?? new VisionExecutionResult[0];
                this.OnPropertyChanged("Results");
                // The counter moves on every update, so a repeated identical result is still seen as new.
                this.ResultsCounter = this.resultsCounter + 1;
            }
        }

        /// <summary>Counts result updates.</summary>
        public int ResultsCounter
        {
            get { return this.resultsCounter; }
            private set { this.UpdateValue(value, ref this.resultsCounter, "ResultsCounter"); }
        }

        public VisionToolInstance(ILanguageService languageService, ILogService logService, string instanceName, string typeName, int cameraNumber, VisionToolInstanceProperty[] properties)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.InstanceName = instanceName;
            this.TypeName = typeName;
            this.cameraNumber = cameraNumber;
            this.Properties = new ExtendedObservableCollection<VisionToolInstanceProperty>();
            this.Properties.AddRange(properties ?? new VisionToolInstanceProperty[0]);
        }

        /// <summary>The property of that name (case-insensitive), or null.</summary>
        public VisionToolInstanceProperty GetProperty(string propertyName)
        {
            return this.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, propertyName, true) == 0);
        }

        /// <summary>
        /// Draws axes at the found position and angle of each of the tool's last results over the
        /// camera's image, shown while tools are edited; none for a tool that locates nothing.
        /// </summary>
        public void AddMarkersToDisplay(RemoteCamera camera)
        {
            if (!this.IsToolLinkable())
                return;

            foreach (VisionExecutionResult result in this.Results)
            {
                camera.AddOverlayMarker(RemoteCameraMarkerMode.ToolEdit, new AxisReferenceMarker(this.languageService, this.logService,
                    this.InstanceName, result.XPosition, result.YPosition, result.ThetaPosition, AxisMarkerLength, DisplayColor.Green));
            }
        }

        public override string ToString()
        {
            return this.InstanceName;
        }
    }
}
