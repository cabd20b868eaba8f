using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot
{
    /// <summary>
    /// Holds four paired robot and vision points; each index pairs a robot location with the vision
    /// location seen for it, and both arrays are filled in the constructor so indexers never meet
    /// null entries.
    /// </summary>
    internal class RobotToCameraCalibrationData : ViewModelBase
    {
        /// <summary>
        /// Fixed at four entries; NumberOfPoints reads this length, so changing the size here
        /// changes every loop that uses it.
        /// </summary>
        private readonly GplLocation[] robotLocations = new GplLocation[4];

        private readonly GplLocation[] visionLocations = new GplLocation[4];

        private GplLocation calibrationTransformation;

        private double rms;

        private double maxError;

        /// <summary>
        /// Gets the number of points used in the calibration process. This value will be less than or
        /// equal to the array size.
        /// </summary>
        public int NumberOfPoints
        {
            get
            {
                // Always the full array length, so every slot counts as a point whether or not it
                // has been set.
                return this.robotLocations.Length;
            }
        }

        /// <summary>
        /// Gets the location points on the robot used to create the calibration transform.
        /// </summary>
        public IReadOnlyList<GplLocation> RobotLocations
        {
            get
            {
                // Wraps the live array, so callers see later Set calls but cannot replace entries;
                // the GplLocation objects themselves stay mutable.
                return new ReadOnlyCollection<GplLocation>(this.robotLocations);
            }
        }

        /// <summary>
        /// Gets the location points on a target acquired by the vision system this is used to create the 
        /// calibration transform.
        /// </summary>
        public IReadOnlyList<GplLocation> VisionLocations
        {
            get
            {
                return new ReadOnlyCollection<GplLocation>(this.visionLocations);
            }
        }

        /// <summary>
        /// Gets a flag indicating whether all calibration points have been defined. This check is performed
        /// to ensure calibration points will be defined prior to performing the calibration.
        /// </summary>
        public bool AllPointsDefined
        {
            get
            {
                // A point counts as undefined when its coordinates are all zero, so a real point
                // measured exactly at the origin would read as missing.
                var bToReturn = true;

                for (var i = 0; i < this.NumberOfPoints; i++)
                {
                    this.GetVisionLocation(i, out var x, out var y, out var z);
                    // Vision points are judged on X and Y only, since the calibration stores them
                    // with Z set to 0.
                    if (x == 0 && y == 0)
                    {
                        bToReturn = false;
                        break;
                    }

                    this.GetRobotLocation(i, out x, out y, out z);
                    // Robot points need all three of X, Y and Z at zero to count as undefined.
                    if (x == 0 && y == 0 && z == 0)
                    {
                        bToReturn = false;
                        break;
                    }
                }

                return bToReturn;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the calibration transformation is defined and valid.
        /// </summary>
        public bool IsCalibrationValid
        {
            get
            {
                return this.CalibrationTransformation != null;
            }
        }

        /// <summary>
        /// Gets the calibration transformation created by combining the locations on the vision system target
        /// relative to the robot's location points.
        /// </summary>
        public GplLocation CalibrationTransformation
        {
            get
            {
                return this.calibrationTransformation;
            }
            set
            {
                // IsCalibrationValid is derived from this value, so it is raised only when the
                // transformation actually changes.
                if (this.UpdateValue(value, ref this.calibrationTransformation))
                {
                    this.OnPropertyChanged(nameof(this.IsCalibrationValid));
                }
            }
        }

        /// <summary>
        /// Gets the RMS error in the calibration.
        /// </summary>
        public double RMS
        {
            get
            {
                return this.rms;
            }
            set
            {
                this.UpdateValue(value, ref this.rms);
            }
        }

        /// <summary>
        /// Gets the maximum error in the calibration.
        /// </summary>
        public double MaxError
        {
            get
            {
                return this.maxError;
            }
            set
            {
                this.UpdateValue(value, ref this.maxError);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotToCameraCalibrationData"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public RobotToCameraCalibrationData(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Every slot gets its own GplLocation so the setters can write fields in place without
            // null checks.
            for (var i = 0; i < this.NumberOfPoints; i++)
            {
                this.robotLocations[i] = new GplLocation();
                this.visionLocations[i] = new GplLocation();
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            // Zeroing every point makes AllPointsDefined false until all four pairs are set again;
            // the literal 4 must follow the array size.
            for (var i = 0; i < 4; i++)
            {
                this.SetRobotLocation(i, 0, 0, 0);
                this.SetVisionLocation(i, 0, 0, 0);
            }
        }

        /// <summary>
        /// Sets the robot location.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public void SetRobotLocation(int index, double x, double y, double z)
        {
            // Writes into the existing object, so lists already handed out through RobotLocations
            // see the change.
            this.robotLocations[index].X = x;
            this.robotLocations[index].Y = y;
            this.robotLocations[index].Z = z;
            // Raised after all three coordinates are written so listeners never see a half-updated
            // point.
            this.OnPropertyChanged(nameof(this.AllPointsDefined));
        }

        /// <summary>
        /// Sets the vision location.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public void SetVisionLocation(int index, double x, double y, double z)
        {
            this.visionLocations[index].X = x;
            this.visionLocations[index].Y = y;
            this.visionLocations[index].Z = z;
            this.OnPropertyChanged(nameof(this.AllPointsDefined));
        }

        /// <summary>
        /// Gets the calibration data.
        /// </summary>
        /// <param name="visionX">The vision x.</param>
        /// <param name="visionY">The vision y.</param>
        /// <param name="visionZ">The vision z.</param>
        /// <param name="robotX">The robot x.</param>
        /// <param name="robotY">The robot y.</param>
        /// <param name="robotZ">The robot z.</param>
        public void GetCalibrationData(out double[] visionX, out double[] visionY, out double[] visionZ, out double[] robotX, out double[] robotY, out double[] robotZ)
        {
            // Arrays are split per axis, and index i in each vision array matches index i in each
            // robot array.
            visionX = new double[this.NumberOfPoints];
            visionY = new double[this.NumberOfPoints];
            visionZ = new double[this.NumberOfPoints];
            robotX = new double[this.NumberOfPoints];
            robotY = new double[this.NumberOfPoints];
            robotZ = new double[this.NumberOfPoints];

            for (var i = 0; i < this.NumberOfPoints; i++)
            {
                this.GetVisionLocation(i, out var x, out var y, out var z);
                visionX[i] = x;
                visionY[i] = y;
                visionZ[i] = z;

                this.GetRobotLocation(i, out x, out y, out z);
                robotX[i] = x;
                robotY[i] = y;
                robotZ[i] = z;
            }
        }

        /// <summary>
        /// Gets the vision location.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public void GetVisionLocation(int index, out double x, out double y, out double z)
        {
            x = this.visionLocations[index].X;
            y = this.visionLocations[index].Y;
            z = this.visionLocations[index].Z;
        }

        /// <summary>
        /// Gets the robot location.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public void GetRobotLocation(int index, out double x, out double y, out double z)
        {
            x = this.robotLocations[index].X;
            y = this.robotLocations[index].Y;
            z = this.robotLocations[index].Z;
        }
    }
}
