using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Robot.ToolTeach
{
    /// <summary>
    /// Tool teach process
    /// </summary>
    public class ToolTeachProcess : RobotProcessBase<ToolTeachSettings>
    {
        /// <summary>
        /// The log service
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// Gets the add point command.
        /// </summary>
        /// <value>
        /// The add point command.
        /// </value>
        public ReadRobotPositionCommand AddPointCommand { get; private set; }

        /// <summary>
        /// Gets the remove point command.
        /// </summary>
        /// <value>
        /// The remove point command.
        /// </value>
        public DelegateCommand RemovePointCommand { get; private set; }

        /// <summary>
        /// Gets get the calculate tool.
        /// </summary>
        /// <value>
        /// The calculate tool.
        /// </value>
        public DelegateCommand CalculateToolCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolTeachProcess" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="controllerHelper">The controller helper.</param>
        /// <param name="robotNumber">The robot number.</param>
        public ToolTeachProcess(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber)
            : this(languageService, logService, new RobotProcessControllerDriver(controllerHelper, robotNumber))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolTeachProcess" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="robotProcessDriver">The robot process driver.</param>
        public ToolTeachProcess(ILanguageService languageService, ILogService logService, IRobotProcessDriver robotProcessDriver)
            : base(languageService, logService, robotProcessDriver)
        {
            // logService is kept for the commands created later, in InitializeCommands.
            this.logService = logService;
            Settings = new ToolTeachSettings(languageService, logService);
        }

        /// <summary>
        /// Initialize commands
        /// </summary>
        protected override void InitializeCommands()
        {
            AddPointCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 0, OnRecord);
            AddPointCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            RemovePointCommand = new DelegateCommand(OnRemovePoint, CanRemovePoint);
            RemovePointCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            CalculateToolCommand = new DelegateCommand(OnCalculateTool, CanCalculateTool);
            CalculateToolCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            base.InitializeCommands();
        }

        /// <summary>
        /// Update command states
        /// </summary>
        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            AddPointCommand.RaiseCanExecuteChanged();
            RemovePointCommand.RaiseCanExecuteChanged();
            CalculateToolCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Settings changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            switch (propertyName)
            {
                case nameof(ToolTeachSettings.Mode):
                case nameof(ToolTeachSettings.PointCount):
                    // A new mode or a different set of points makes any earlier tool result stale.
                    IsComplete = false;
                    break;
                case nameof(ToolTeachSettings.CalculatedTool):
                    // Assigning a calculated tool marks the process complete. Assigning the same
                    // value may not raise the change, depending on UpdateValue.
                    IsComplete = true;
                    break;
                default:
                    break;
            }

            switch (propertyName)
            {
                // Removing a point changes PointIndex only indirectly. A PointCount change alone
                // does not refresh the commands here.
                case nameof(ToolTeachSettings.PointIndex):
                case nameof(ToolTeachSettings.Mode):
                    UpdateCommandStates();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when a point is recorded
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="toolTransform">Tool transform</param>
        /// <param name="location">Location</param>
        private void OnRecord(int index, GplTransform toolTransform, GplTransform location)
        {
            Action action = () =>
            {
                // The recorded point is the robot location combined with the negated tool
                // transform. It is added on the UI thread because Points is bound there.
                var newPoint = location * -toolTransform;
                Settings.Points.Add(newPoint);
                // The newly added point becomes the selected one.
                Settings.PointIndex = Settings.Points.Count - 1;
            };
            BeginInvoke(action);
        }

        /// <summary>
        /// Can remove point
        /// </summary>
        /// <returns>True if yes</returns>
        private bool CanRemovePoint()
        {
            return Settings.PointIndex >= 0 && Settings.PointIndex < Settings.Points.Count;
        }

        /// <summary>
        /// Remove point
        /// </summary>
        private void OnRemovePoint()
        {
            var index = Settings.PointIndex;

            if (index < 0 || index >= Settings.Points.Count)
            {
                return;
            }

            // PointIndex is left unchanged, so after removing the last point it points past the
            // end. CanRemovePoint and SelectedPoint both guard against that.
            Settings.Points.RemoveAt(index);
        }

        /// <summary>
        /// Can calculate tool
        /// </summary>
        /// <returns>True if yes</returns>
        private bool CanCalculateTool()
        {
            // A circle has three unknowns and needs at least 3 points. A sphere has four and needs
            // at least 4.
            var circle = Settings.Mode == ToolTeachMode.TwoDimensionalCircle && !(Settings.PointCount < 3);
            var sphere = Settings.Mode == ToolTeachMode.ThreeDimensionalSphere && !(Settings.PointCount < 4);

            return circle || sphere;
        }

        /// <summary>
        /// Calculate tool
        /// </summary>
        private void OnCalculateTool()
        {
            GplTransform calculatedTool = null;
            GplTransform calculatedCenterPosition = null;

            switch (Settings.Mode)
            {
                case ToolTeachMode.TwoDimensionalCircle:
                    CalculateCircle(out calculatedTool, out calculatedCenterPosition);
                    break;
                case ToolTeachMode.ThreeDimensionalSphere:
                    CalculateSphere(out calculatedTool, out calculatedCenterPosition);
                    break;
            }

            // A result is stored only when one was produced. If solving throws, the earlier
            // results stay in place.
            if (calculatedCenterPosition != (GplTransform)null)
            {
                Settings.CalculatedCenterPosition = calculatedCenterPosition;
            }

            if (calculatedTool != (GplTransform)null)
            {
                Settings.CalculatedTool = calculatedTool;
            }
        }

        /// <summary>
        /// Calculate circle
        /// </summary>
        /// <param name="calculatedTool">Position of tool mount in new tool frame</param>
        /// <param name="calculatedCenterPosition">Calculated center position</param>
        private void CalculateCircle(out GplTransform calculatedTool, out GplTransform calculatedCenterPosition)
        {
            // XT_R = T
            // X = T_RI

            var points = Settings.Points.ToArray();

            // This throws before any solving if a point is too close to the first one.
            ValidatePoints(points);

            double[,] A = new double[points.Length, 3];
            double[] b = new double[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                // Each point gives one row of (x-a)²+(y-b)²=r², rewritten as 2a·x + 2b·y - c =
                // x²+y² with c = a²+b²-r². For example, (1,0), (0,1) and (-1,0) give a=0, b=0,
                // c=-1, so r=1.
                A[i, 0] = 2 * points[i].X;
                A[i, 1] = 2 * points[i].Y;
                A[i, 2] = -1;
                b[i] = (points[i].X * points[i].X) + (points[i].Y * points[i].Y);
            }

            // center holds a, b and c. The radius is not used afterwards.
            double[] center = SolveLinearEquations(A, b);

            CheckSolution(center);

            // The circle is fitted in X and Y only, so the center position has Z = 0.
            calculatedCenterPosition = new GplTransform(center[0], center[1], 0);
            var totFirst = points.First();
            // The new tool frame keeps the first point's height and orientation and moves only X
            // and Y to the fitted center.
            var newToolFrame = new GplTransform(center[0], center[1], totFirst.Z, totFirst.Yaw, totFirst.Pitch, totFirst.Roll);

            // The tool is the new frame expressed relative to the first recorded point.
            calculatedTool = -totFirst * newToolFrame;
        }

        /// <summary>
        /// Calculate sphere
        /// </summary>
        /// <param name="calculatedTool">Position of tool mount in new tool frame</param>
        /// <param name="calculatedCenterPosition">Calculated center position</param>
        private void CalculateSphere(out GplTransform calculatedTool, out GplTransform calculatedCenterPosition)
        {
            var points = Settings.Points.ToArray();

            ValidatePoints(points);

            double[,] A = new double[points.Length, 4];
            double[] b = new double[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                // This is the same rewrite in 3D: 2a·x + 2b·y + 2c·z - d = x²+y²+z², with d =
                // a²+b²+c²-r².
                A[i, 0] = 2 * points[i].X;
                A[i, 1] = 2 * points[i].Y;
                A[i, 2] = 2 * points[i].Z;
                A[i, 3] = -1;
                b[i] = (points[i].X * points[i].X) + (points[i].Y * points[i].Y) + (points[i].Z * points[i].Z);
            }

            double[] center = SolveLinearEquations(A, b);

            CheckSolution(center);

            calculatedCenterPosition = new GplTransform(center[0], center[1], center[2]);
            var totFirst = points.First();
            // The new tool frame keeps the first point's orientation and takes all three
            // coordinates from the fitted center.
            var newToolFrame = new GplTransform(center[0], center[1], center[2], totFirst.Yaw, totFirst.Pitch, totFirst.Roll);

            calculatedTool = -totFirst * newToolFrame;
        }

        /// <summary>
        /// Validates the tachy points.
        /// </summary>
        /// <param name="points">The points.</param>
        private void ValidatePoints(GplTransform[] points)
        {
            GplTransform firstPoint = points.First();

            // Each point is checked only against the first point, not pair by pair. Min throws on
            // a single point, but the 3- and 4-point minimums rule that out.
            if (points.Skip(1).Select(p => GplTransform.DistanceBetween(firstPoint, p)).Min() < 1.5)
            {
                throw new ArgumentException(Translate("Common_ToolTeachProcess_PointsTooClose"));
            }
        }

        /// <summary>
        /// Checks the solution.
        /// </summary>
        /// <param name="center">The center.</param>
        private void CheckSolution(double[] center)
        {
            foreach (var value in center)
            {
                // NaN and infinite values, such as those from a zero pivot, are rejected.
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new ArgumentException(Translate("Common_ToolTeachProcess_UnableToSolve"));
                }
            }
        }

        /// <summary>
        /// Solve linear simultaneous equations with least squares approximation.
        /// The result is [a,b,c,...] where object of the equations is to solve Ax = b for x
        /// http://in.nau.edu/wp-content/uploads/sites/56/2013/08/Least-Squares-Approximation-and-the-Four-Fundamental-Subspaces.pdf
        /// </summary>
        /// <param name="A">Matrix with x values in.</param>
        /// <param name="b">Matrix with x values out.</param>
        /// <returns>Fitted linear simultaneous equation</returns>
        private static double[] SolveLinearEquations(double[,] A, double[] b)
        {
            var m = A.GetLength(0);
            var n = A.GetLength(1);

            var At = TransposeMatrix(A);

            // This uses the normal equations, x = (AᵀA)⁻¹·Aᵀb. AᵀA is n×n, for example 3×3 for a
            // circle, whatever the number of points.
            var IM = InvertMatrix(MultiplyMatrices(At, A));

            var temp = new double[n, 1];

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    // This builds Aᵀb as an n×1 column so it can be multiplied by the inverse.
                    temp[i, 0] += At[i, j] * b[j];
                }
            }

            var x = MultiplyMatrices(IM, temp);

            var result = new double[n];

            for (int i = 0; i < n; i++)
            {
                result[i] = x[i, 0];
            }

            return result;
        }

        /// <summary>
        /// Transposes the matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <returns>Transposed matrix.</returns>
        private static double[,] TransposeMatrix(double[,] matrix)
        {
            int rows = matrix.GetLength(0);
            int cols = matrix.GetLength(1);

            double[,] transposedMatrix = new double[cols, rows];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    transposedMatrix[j, i] = matrix[i, j];
                }
            }

            return transposedMatrix;
        }

        /// <summary>
        /// Multiply 2 matrices together.
        /// </summary>
        /// <param name="A">First Matrix.</param>
        /// <param name="B">Second Matrix.</param>
        /// <returns>Multiplied matrices.</returns>
        private static double[,] MultiplyMatrices(double[,] A, double[,] B)
        {
            int rowsA = A.GetLength(0);
            int colsA = A.GetLength(1);
            int rowsB = B.GetLength(0);
            int colsB = B.GetLength(1);

            if (colsA != rowsB)
            {
                throw new ArgumentException("A's column count must match B's row count.");
            }

            double[,] resultMatrix = new double[rowsA, colsB];

            for (int i = 0; i < rowsA; i++)
            {
                for (int j = 0; j < colsB; j++)
                {
                    for (int k = 0; k < colsA; k++)
                    {
                        resultMatrix[i, j] += A[i, k] * B[k, j];
                    }
                }
            }

            return resultMatrix;
        }

        /// <summary>
        /// Inverts the matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <returns>Inverted matrix.</returns>
        public static double[,] InvertMatrix(double[,] matrix)
        {
            // The input must be square. Only the row count is read.
            int n = matrix.GetLength(0);
            double[,] identity = new double[n, n];
            double[,] augmentedMatrix = new double[n, 2 * n];

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    if (i == j)
                    {
                        identity[i, j] = 1;
                    }
                    else
                    {
                        identity[i, j] = 0;
                    }

                    augmentedMatrix[i, j] = matrix[i, j];
                }
            }

            for (int i = 0; i < n; i++)
            {
                for (int j = n; j < 2 * n; j++)
                {
                    augmentedMatrix[i, j] = identity[i, j - n];
                }
            }

            // This is Gauss-Jordan elimination without row swaps. A zero on the diagonal divides
            // by zero and yields infinities or NaN rather than an exception.
            for (int i = 0; i < n; i++)
            {
                double diagonalElement = augmentedMatrix[i, i];
                for (int j = 0; j < 2 * n; j++)
                {
                    augmentedMatrix[i, j] /= diagonalElement;
                }

                for (int k = 0; k < n; k++)
                {
                    if (k != i)
                    {
                        double factor = augmentedMatrix[k, i];
                        for (int j = 0; j < 2 * n; j++)
                        {
                            augmentedMatrix[k, j] -= augmentedMatrix[i, j] * factor;
                        }
                    }
                }
            }

            // The right half of the augmented matrix now holds the inverse. The identity array is
            // reused to return it.
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    identity[i, j] = augmentedMatrix[i, j + n];
                }
            }

            return identity;
        }
    }
}
