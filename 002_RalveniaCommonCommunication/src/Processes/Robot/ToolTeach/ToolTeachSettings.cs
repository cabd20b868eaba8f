using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Collections.Specialized;

namespace Ralvenia.Common.Communication.Processes.Robot.ToolTeach
{
    /// <summary>
    /// Tool teach settings
    /// </summary>
    public class ToolTeachSettings : ProcessSettings
    {
        /// <summary>
        /// The mode
        /// </summary>
        private ToolTeachMode mode;

        /// <summary>
        /// The point index
        /// </summary>
        private int pointIndex;

        /// <summary>
        /// The calculated tool
        /// </summary>
        private GplTransform calculatedTool;

        /// <summary>
        /// The calculated center position
        /// </summary>
        private GplTransform calculatedCenterPosition;

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public ToolTeachMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                UpdateValue(value, ref mode, "Mode");
            }
        }

        /// <summary>
        /// Gets or sets the index of the point.
        /// </summary>
        /// <value>
        /// The index of the point.
        /// </value>
        public int PointIndex
        {
            get
            {
                return pointIndex;
            }

            set
            {
                UpdateValue(value, ref pointIndex, "PointIndex");
            }
        }

        /// <summary>
        /// Gets or sets the calculated center position.
        /// </summary>
        /// <value>
        /// The calculated center position.
        /// </value>
        public GplTransform CalculatedCenterPosition
        {
            get
            {
                return calculatedCenterPosition;
            }

            set
            {
                UpdateValue(value, ref calculatedCenterPosition, "CalculatedCenterPosition");
            }
        }

        /// <summary>
        /// Gets or sets the calculated tool.
        /// </summary>
        /// <value>
        /// The calculated tool.
        /// </value>
        public GplTransform CalculatedTool
        {
            get
            {
                return calculatedTool;
            }

            set
            {
                UpdateValue(value, ref calculatedTool, "CalculatedTool");
            }
        }

        /// <summary>
        /// Gets the recorded points.
        /// </summary>
        /// <value>
        /// The recorded points.
        /// </value>
        public ExtendedObservableCollection<GplTransform> Points
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the selected point.
        /// </summary>
        /// <value>
        /// The selected point.
        /// </value>
        public GplTransform SelectedPoint
        {
            get
            {
                // PointIndex is -1 when nothing is selected. After a removal it can also point
                // past the end, so this returns null instead of throwing.
                if (PointIndex < 0 || PointIndex >= Points.Count)
                {
                    return null;
                }

                return Points[PointIndex];
            }

            set
            {
                // IndexOf returns -1 for null or for a point not in the list, so setting either
                // clears the selection.
                PointIndex = Points.IndexOf(value);
            }
        }

        /// <summary>
        /// Gets the point count.
        /// </summary>
        /// <value>
        /// The point count.
        /// </value>
        public int PointCount => Points.Count;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolTeachSettings"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public ToolTeachSettings(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            // Fields are set directly here to avoid change notifications while the object is still
            // being built. The calculated transforms start as new transforms, never null.
            mode = ToolTeachMode.TwoDimensionalCircle;
            Points = new ExtendedObservableCollection<GplTransform>();
            // -1 means no point is selected.
            pointIndex = -1;
            CalculatedTool = new GplTransform();
            CalculatedCenterPosition = new GplTransform();
            Points.CollectionChanged += Points_CollectionChanged;
        }

        /// <summary>
        /// Points the collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // PointCount is computed from Points, so any add, remove or reset has to raise its
            // change here. The process uses that change to mark itself incomplete.
            OnPropertyChanged("PointCount");
        }
    }
}
