/*
 * Base class for region-of-interest markers that can be moved, resized and rotated. Its static
 * FindMarker picks the concrete shape for a vision tool instance. It provides the mapping between
 * tool coordinates, which may be relative to another tool, and world coordinates. It also finishes
 * an interactive move by raising MoveDone and then letting the subclass write the ROI back to the
 * tool.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    using System;
    using System.Linq;

    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public abstract class RoiMarkerBase : MarkerBase, ITranslatableMarker, IResizableMarker, IRotatableMarker
    {
        #region ITranslatableMarker

        public abstract void Move(MoveMode mode, double dx, double dy);

        #endregion

        #region IResizableMarker

        public abstract void Resize(ResizeMode mode, double dx, double dy);

        #endregion

        #region IRotatableMarker

        public abstract void GetRotationOrigin(RotationMode mode, out MarkerPoint origin, out double angle);

        public abstract void Rotate(RotationMode mode, double angle);

        #endregion

        #region Members

        /// <summary>
        /// This finder is called afresh on every lookup, so the current set of tool instances is
        /// always used.
        /// </summary>
        private readonly Func<VisionToolInstance[]> visionToolInstanceFinder;

        /// <summary>
        /// This is the tool whose ROI this marker edits; MoveCompleted passes it to UpdateRoi.
        /// </summary>
        private readonly VisionToolInstance visionToolInstance;

        #endregion

        #region Events

        public event EventHandler<EventArgs> MoveDone;

        #endregion

        #region Public static methods

        /// <summary>
        /// Shapes are tried in a fixed order: rectangle, then arc, then line. A tool that matches
        /// more than one shape gets the first of these. The result is null when none match, so
        /// callers must handle tools without a drawable ROI.
        /// </summary>
        public static RoiMarkerBase FindMarker(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance)
        {
            if (RectangularRoiMarker.IsRectangularRoi(visionToolInstance))
            {
                return new RectangularRoiMarker(languageService, logService, visionToolInstanceFinder, visionToolInstance);
            }

            if (ArcRoiMarker.IsArcRoi(visionToolInstance))
            {
                return new ArcRoiMarker(languageService, logService, visionToolInstanceFinder, visionToolInstance);
            }

            if (LineRoiMarker.IsLineRoi(visionToolInstance))
            {
                return new LineRoiMarker(languageService, logService, visionToolInstanceFinder, visionToolInstance);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// The tool's instance name becomes the marker name, and no execution result is associated.
        /// </summary>
        protected RoiMarkerBase(ILanguageService languageService, ILogService logService, Func<VisionToolInstance[]> visionToolInstanceFinder, VisionToolInstance visionToolInstance)
            : base(languageService, logService, visionToolInstance.InstanceName, null)
        {
            this.visionToolInstanceFinder = visionToolInstanceFinder;
            this.visionToolInstance = visionToolInstance;
        }

        protected VisionToolInstance GetVisionTool(string toolName)
        {
            // Returns the first tool whose instance name matches exactly, or null when none does.
            return this.visionToolInstanceFinder().FirstOrDefault(vt => vt.InstanceName == toolName);
        }

        /// <summary>
        /// Maps a position from tool coordinates to world coordinates. It starts from the unchanged
        /// tool values. Only when the relative tool is found and its world position is available
        /// are x and y replaced by that position, and the tool's first result angle added. For
        /// example, angleTool 10 with ThetaPosition 15 gives angleVision 25.
        /// </summary>
        protected void GetVisionPosition(VisionToolInstanceProperty relativeToProperty, float xTool, float yTool, float angleTool, out float xVision, out float yVision, out float angleVision)
        {
            xVision = xTool;
            yVision = yTool;
            angleVision = angleTool;

            if (relativeToProperty != null)
            {
                var relativeToTool = this.GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relativeToTool != null)
                {
                    var result = vsGetWorldPosition(relativeToTool, xTool, yTool);
                    if (result != null)
                    {
                        xVision = (float)result.X;
                        yVision = (float)result.Y;
                        angleVision += (float)relativeToTool.Results.First().ThetaPosition;
                    }
                }
            }
        }

        /// <summary>
        /// The inverse of GetVisionPosition: it uses the relative position instead of the world
        /// position and subtracts the relative tool's angle. With ThetaPosition 15, angleVision 25
        /// gives back angleTool 10. In every fallback case the values pass through unchanged.
        /// </summary>
        protected void GetToolPosition(VisionToolInstanceProperty relativeToProperty, float xVision, float yVision, float angleVision, out float xTool, out float yTool, out float angleTool)
        {
            xTool = xVision;
            yTool = yVision;
            angleTool = angleVision;

            if (relativeToProperty != null)
            {
                var relativeToTool = this.GetVisionTool(relativeToProperty.CurrentValueAsString);
                if (relativeToTool != null)
                {
                    var result = vsGetRelativePosition(relativeToTool, xTool, yTool);
                    if (result != null)
                    {
                        xTool = (float)result.X;
                        yTool = (float)result.Y;
                        angleTool -= (float)relativeToTool.Results.First().ThetaPosition;
                    }
                }
            }
        }

        #region Region of interest handling

        public abstract bool IsRoiValid { get; }

        /// <summary>
        /// MoveDone is raised before UpdateRoi, so its handlers see the marker's geometry before
        /// the tool properties are written.
        /// </summary>
        public virtual void MoveCompleted()
        {
            this.MoveDone?.Invoke(this, EventArgs.Empty);

            this.UpdateRoi(this.visionToolInstance);
        }

        public abstract void UpdateRoi(VisionToolInstance visionToolInstance);

        #endregion

        #region New members

        /// <summary>
        /// Backing field for SupportsDirection. Changes are routed through UpdateValue with the
        /// property's name.
        /// </summary>
        private bool supportsDirection;

        /// <summary>
        /// Gets or sets a value indicating whether this marker supports a direction.
        /// </summary>
        public bool SupportsDirection
        {
            get => this.supportsDirection;
            set => this.UpdateValue(value, ref this.supportsDirection, nameof(SupportsDirection));
        }

        #endregion
    }
}
