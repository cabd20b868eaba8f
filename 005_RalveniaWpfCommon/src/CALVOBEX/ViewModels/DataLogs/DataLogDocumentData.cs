using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.IO;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
    /// <summary>
    /// ViewModel for a DataLog.
    /// </summary>
    public class DataLogDocumentData : ViewModelBase
    {
        #region Private Constants
        /// <summary>
        /// Constant to add a bit of padding to the reference limits.
        /// </summary>
        private const double XAxisPadding = 0.2;
        #endregion

        #region Private Fields
        private readonly List<Color> seriesColors;
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly INotificationService notificationService;
        private readonly IWorkingSource workingSource;
        private readonly IDataLogDisplaySettingsService dataLogDisplaySettingsService;
        private readonly DataLogSource dataLogSource;
        private readonly DataLog dataLog;
        private readonly ICommand fFTCommand;
        private readonly Action<DataLogSource, DataLog> viewDataLogHelper;
        private readonly Dictionary<DataTypeItem, Tuple<LineSeries, LineSeries>> dataTypeRegularSeriesMap;
        private readonly IViewCommand<OxyMouseDownEventArgs> allResultsTrack;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the item source.
        /// </summary>
        public DataLogSource Source
        {
            get
            {
                return this.dataLogSource;
            }
        }

        /// <summary>
        /// Gets the data log.
        /// </summary>
        public DataLog DataLog
        {
            get
            {
                return this.dataLog;
            }
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.dataLog.SourceName;
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.dataLogSource == DataLogSource.Memory)
                {
                    return this.Translate("CALVOBEX_DataLogDocumentData_Memory");
                }
                return Path.GetFileName(this.dataLog.SourceName);
            }
        }

        /// <summary>
        /// Gets the plot model.
        /// </summary>
        public PlotModel PlotModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the plot controller.
        /// </summary>
        public PlotController PlotController
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the X Axis definition.
        /// </summary>
        public LinearAxis XAxis
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Y Axis definition.
        /// </summary>
        public LinearAxis YAxis
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the range selection annotation.
        /// </summary>
        public RectangleAnnotation RangeSelectionAnnotation
        {
            get;
            private set;
        } 

        /// <summary>
        /// Gets the data types in the data log.
        /// </summary>
        public ExtendedObservableCollection<DataTypeItem> DataTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the data type display changed handler. Use this to keep track of changes within the wrapper method.
        /// </summary>
        public Action<DataTypeItem> DataTypeDisplayChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display normalized data or not.
        /// </summary>
        public bool IsDataNormalized
        {
            get
            {
                return this.isDataNormalized;
            }
            set
            {
                this.UpdateValue(value, ref this.isDataNormalized);
            }
        }
        private bool isDataNormalized;

        /// <summary>
        /// Gets a value indicating whether save functionality is enabled.
        /// </summary>
        public bool IsSaveEnabled
        {
            get { return !this.dataLog.IsDerived; }
        }

        /// <summary>
        /// Gets or sets the mouse mode.
        /// </summary>
        public DataLogInteractionMode InteractionMode
        {
            get
            {
                return this.interactionMode;
            }
            set
            {
                if (this.UpdateValue(value, ref this.interactionMode))
                {
                    UpdateInteractionMode();
                    this.InteractionDefaultCommand?.RaiseCanExecuteChanged();
                    this.InteractionRangeSelectCommand?.RaiseCanExecuteChanged();
                    this.InteractionPanCommand?.RaiseCanExecuteChanged();
                }

                this.OnPropertyChanged("IsDefaultInteractionMode");
                this.OnPropertyChanged("IsAllValuesInteractionMode");
                this.OnPropertyChanged("IsPanInteractionMode");
                this.OnPropertyChanged("IsRangeSelectInteractionMode");
            }
        }
        private DataLogInteractionMode interactionMode;

        /// <summary>
        /// Gets a value indicating whether the mouse mode is in 'Default' mode.
        /// </summary>
        public bool IsDefaultInteractionMode
        {
            get { return this.InteractionMode == DataLogInteractionMode.Default; }
        }

        /// <summary>
        /// Gets a value indicating whether the mouse mode is in 'AllValues' mode.
        /// </summary>
        public bool IsAllValuesInteractionMode
        {
            get { return this.InteractionMode == DataLogInteractionMode.AllValues; }
        }


        /// <summary>
        /// Gets a value indicating whether the mouse mode is in 'Pan' mode.
        /// </summary>
        public bool IsPanInteractionMode
        {
            get { return this.InteractionMode == DataLogInteractionMode.Pan; }
        }

        /// <summary>
        /// Gets a value indicating whether the mouse mode is in 'RangeSelect' mode.
        /// </summary>
        public bool IsRangeSelectInteractionMode
        {
            get { return this.InteractionMode == DataLogInteractionMode.RangeSelection; }
        }

        /// <summary>
        /// Gets the command to reset the plot.
        /// </summary>
        public DelegateCommand ResetPlotCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to normalize data.
        /// </summary>
        public DelegateCommand ToggleNormalizedDataCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to save the data to a selected file.
        /// </summary>
        public DelegateCommand SaveMemoryDataCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to trigger the default mouse mode.
        /// </summary>
        public DelegateCommand InteractionDefaultCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to trigger the mouse mode to all results.
        /// </summary>
        public DelegateCommand InteractionAllDisplayCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to trigger the pan mouse mode.
        /// </summary>
        public DelegateCommand InteractionPanCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the command to trigger the range select mouse mode.
        /// </summary>
        public DelegateCommand InteractionRangeSelectCommand
        {
            get;
            private set;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogDocumentData"/> class.
        /// </summary>
        /// <param name="languageService">Language service.</param>
        /// <param name="logService">Log service.</param>
        /// <param name="calvoBexPromptService">Prompt service.</param>
        /// <param name="notificationService">Notification service.</param>
        /// <param name="workingSource">Working source.</param>
        /// <param name="dataLogDisplaySettingsService">Display settings service.</param>
        /// <param name="dataLogSource">Source of the data log.</param>
        /// <param name="dataLog">Data log.</param>
        /// <param name="fFTCommand">Command to compute the frequency data.</param>
        /// <param name="viewDataLogHelper">Help to view other data logs.</param>
        public DataLogDocumentData(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService, INotificationService notificationService, IWorkingSource workingSource, IDataLogDisplaySettingsService dataLogDisplaySettingsService, DataLogSource dataLogSource, DataLog dataLog, ICommand fFTCommand, Action<DataLogSource, DataLog> viewDataLogHelper)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.notificationService = notificationService;
            this.workingSource = workingSource;
            this.dataLogDisplaySettingsService = dataLogDisplaySettingsService;
            this.dataLogSource = dataLogSource;
            this.dataLog = dataLog;
            this.fFTCommand = fFTCommand;
            this.viewDataLogHelper = viewDataLogHelper;
            this.interactionMode = DataLogInteractionMode.Default;

            this.seriesColors = new List<Color>();
            this.InitializeSeriesColors();

            this.dataTypeRegularSeriesMap = new Dictionary<DataTypeItem, Tuple<LineSeries, LineSeries>>();

            this.allResultsTrack = new DelegatePlotCommand<OxyMouseDownEventArgs>((view, controller, args) =>
            {
                // GraphTrackerManipulator is the only OxyPlot class that allows full control of the tracker used to determine
                // which values to update; thus, it is put in place of the usual OxyPlot manipulator.
                controller.AddMouseManipulator(view, new GraphTrackerManipulator(languageService, view, this.UpdateSelectedValue), args);
            });

            this.InitializePlot();

            // Sets the absolute X limits before saved settings are compared against them.
            this.InitializeXAxisLimits();
            this.InitializeTriggerTime();

            this.DataTypes = new ExtendedObservableCollection<DataTypeItem>();
            this.InitializeDataTypeItems();

            this.InitializeCommands();
            // Must run after InitializeCommands because it executes ToggleNormalizedDataCommand,
            // and after InitializeXAxisLimits because it checks against the absolute limits.
            this.UpdateDisplaySettings();
            this.UpdateInteractionMode();
            this.workingSource.PropertyChanged += WorkingSource_PropertyChanged;
        }

        private void UpdateDisplaySettings()
        {
            DataLogDisplaySettings displaySettings;
            if (this.dataLogDisplaySettingsService.GetDisplaySettings(this.Source, this.dataLog, out displaySettings))
            {
                foreach (var dataType in this.DataTypes)
                {
                    // Each assignment raises IsDisplayed, which adds or removes the series and
                    // recomputes the Y limits through Item_PropertyChanged.
                    dataType.IsDisplayed = displaySettings.IsDisplayed(dataType.DataType.Description);
                }

                // Saved limits are applied only when both lie strictly inside the current absolute
                // range, so settings from a shorter log are dropped instead of zooming past the
                // data.
                if ((displaySettings.XAxisMinimum > this.XAxis.AbsoluteMinimum) &&
                    (displaySettings.XAxisMinimum < this.XAxis.AbsoluteMaximum) &&
                    (displaySettings.XAxisMaximum > this.XAxis.AbsoluteMinimum) &&
                    (displaySettings.XAxisMaximum < this.XAxis.AbsoluteMaximum))
                {
                    this.XAxis.Minimum = displaySettings.XAxisMinimum;
                    this.XAxis.Maximum = displaySettings.XAxisMaximum;
                }
                // Written to the field, not the property, so no commands or notifications fire
                // here; the constructor calls UpdateInteractionMode right after to bind the mouse
                // for this mode.
                this.interactionMode = displaySettings.InteractionMode;

                // IsDataNormalized starts false, so toggling once gives normalized data and
                // rebuilds the series that are displayed.
                if (displaySettings.IsNormalized)
                {
                    this.ToggleNormalizedDataCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Initializes the series colors.
        /// </summary>
        private void InitializeSeriesColors()
        {
            this.seriesColors.Add(Colors.Red);
            this.seriesColors.Add(Colors.Blue);
            this.seriesColors.Add(Colors.Green);
            this.seriesColors.Add(Colors.Orange);
            this.seriesColors.Add(Colors.Magenta);
            this.seriesColors.Add(Colors.Purple);
            this.seriesColors.Add(Colors.Black);
            this.seriesColors.Add(Colors.Cyan);
            this.seriesColors.Add(Colors.LightGreen);
            this.seriesColors.Add(Colors.CornflowerBlue);
            this.seriesColors.Add(Colors.Gray);
            this.seriesColors.Add(Colors.DarkGray);
        }

        /// <summary>
        /// Initializes the plot.
        /// </summary>
        private void InitializePlot()
        {
            // Initialize the x/y axes
            this.XAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
            };
            this.YAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
            };

            // Initialize the selection range annotation
            this.RangeSelectionAnnotation = new RectangleAnnotation
            {
                Fill = OxyColor.FromAColor(120, OxyColors.SkyBlue),
                MinimumX = 0,
                MaximumX = 0,
            };

            // Initialize the plot model
            this.PlotModel = new PlotModel();
            this.PlotModel.Axes.Add(this.XAxis);
            this.PlotModel.Axes.Add(this.YAxis);
            this.PlotModel.Annotations.Add(this.RangeSelectionAnnotation);
            this.PlotController = new PlotController();
        }

        /// <summary>
        /// Initializes the data type items.
        /// </summary>
        private void InitializeDataTypeItems()
        {
            for (int index = 0; index < this.dataLog.DataTypes.Length; ++index)
            {
                var item = new DataTypeItem(this.dataLog.DataTypes[index],
                    OnFrequencyPlotDisplay,
                    () => workingSource.IsNotRunning);

                // Colors repeat once there are more data types than entries in the list; with 12
                // colors the 13th type gets red again.
                int seriesColorIndex = index % this.seriesColors.Count;
                item.Color = this.seriesColors[seriesColorIndex];
                // The handler is attached before IsDisplayed is set below, so every item gets its
                // series added and the Y limits updated.
                item.PropertyChanged += Item_PropertyChanged;
                this.DataTypes.Add(item);
            }

            // Add/update graph to show this by default.
            foreach (var item in this.DataTypes)
            {
                item.IsDisplayed = true;
            }
        }

        /// <summary>
        /// Creates the violet vertical line to indicate when the file was triggered.
        /// </summary>
        private void InitializeTriggerTime()
        {
            // A zero offset means no trigger line is drawn.
            var timeValue = Math.Abs(this.dataLog.TimeOffset);
            if (timeValue == 0)
            {
                return;
            }

            var colour = this.dataLog.TimeOffset < 0 ? OxyColors.Violet : OxyColors.Violet;
            // A negative offset puts the line at its magnitude from the start; a positive one
            // counts back from SampleTime, e.g. SampleTime 10 and offset 3 gives x = 7.
            var xValue = this.dataLog.TimeOffset < 0 ? timeValue : (this.dataLog.SampleTime - timeValue);
            var trigger = new LineAnnotation()
            {
                Type = LineAnnotationType.Vertical,
                X = xValue,
                Color = colour,
                StrokeThickness = 2,
                LineStyle = LineStyle.Dash,
            };
            this.PlotModel.Annotations.Add(trigger);
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            this.ResetPlotCommand = new DelegateCommand(OnResetPlot);
            this.ToggleNormalizedDataCommand = new DelegateCommand(this.OnToggleNormalizedData);
            this.SaveMemoryDataCommand = new DelegateCommand(this.OnSaveMemoryData, () => this.IsSaveEnabled);

            this.InteractionDefaultCommand = new DelegateCommand(() =>
            {
                this.InteractionMode = DataLogInteractionMode.Default;
            });

            this.InteractionAllDisplayCommand = new DelegateCommand(() =>
            {
                this.InteractionMode = DataLogInteractionMode.AllValues;
            });

            this.InteractionPanCommand = new DelegateCommand(() =>
            {
                this.InteractionMode = DataLogInteractionMode.Pan;
            });

            this.InteractionRangeSelectCommand = new DelegateCommand(() =>
            {
                this.InteractionMode = DataLogInteractionMode.RangeSelection;
            });
        }

        /// <summary>
        /// Initializes the x axis limits.
        /// </summary>
        private void InitializeXAxisLimits()
        {
            if (this.dataLog.DataTypes.Length == 0)
            {
                return;
            }

            try
            {
                double maxAbsoluteX = double.MinValue;
                foreach (DataType dt in this.DataLog.DataTypes)
                {
                    if (dt.Data.Length == 0)
                    {
                        continue;
                    }
                    // Empty data arrays are skipped because Max throws on an empty sequence.
                    var maxX = dt.Data.Select(d => d.Reference).Max();
                    if (maxAbsoluteX < maxX)
                    {
                        maxAbsoluteX = maxX;
                    }
                }

                // Still at MinValue only when every data type was empty.
                if (maxAbsoluteX == double.MinValue)
                {
                    // If no result data, fall back to zero.
                    maxAbsoluteX = 0;
                }

                // With a largest reference of 5, the absolute range becomes -0.2 to 5.2.
                this.XAxis.AbsoluteMinimum = -1 * XAxisPadding;
                this.XAxis.AbsoluteMaximum = XAxisPadding + maxAbsoluteX;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Updates the y axis limits.
        /// </summary>
        private void UpdateYAxisLimits()
        {
            // With nothing displayed, or a flat range, the limits stay unbounded.
            double minValue = double.MinValue;
            double maxValue = double.MaxValue;
            var displayedDataTypes = this.DataTypes.Where(d => d.IsDisplayed).ToArray();
            if (displayedDataTypes.Any())
            {
                var minIndex = this.IsDataNormalized ? 0 : displayedDataTypes.Select(d => d.DataType.Minimum).Min();
                var maxIndex = this.IsDataNormalized ? 100 : displayedDataTypes.Select(d => d.DataType.Maximum).Max();

                if (minIndex < maxIndex)
                {
                    // Pads by 10% each side; a range of 0 to 50 gives -5 to 55.
                    var offset = (maxIndex - minIndex) * 0.1;
                    minValue = minIndex - offset;
                    maxValue = maxIndex + offset;
                }
            }

            this.YAxis.AbsoluteMinimum = minValue;
            this.YAxis.AbsoluteMaximum = maxValue;
        }

        /// <summary>
        /// Update execution related states.
        /// </summary>
        private void UpdateStates()
        {
            foreach (var dataType in this.DataTypes)
            {
                dataType.UpdateCommandStates();
            }
        }

        /// <summary>
        /// Called when the reset plot command runs.
        /// </summary>
        private void OnResetPlot()
        {
            try
            {
                // Copying the absolute limits before Reset returns the view to the full padded
                // data range, not only the zoom.
                this.XAxis.Minimum = this.XAxis.AbsoluteMinimum;
                this.XAxis.Maximum = this.XAxis.AbsoluteMaximum;
                this.XAxis.Reset();
                this.YAxis.Reset();
                this.PlotModel.InvalidatePlot(true);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Called when the toggle normalized data command runs.
        /// </summary>
        private void OnToggleNormalizedData()
        {
            // The flag is flipped first because AddLineSeriesToDisplay reads it to choose which
            // cached series to add.
            this.IsDataNormalized = !this.IsDataNormalized;
            try
            {
                // Clearing and re-adding also changes series order to follow the DataTypes order.
                this.PlotModel.Series.Clear();
                foreach (var item in this.DataTypes)
                {
                    if (item.IsDisplayed)
                    {
                        this.AddLineSeriesToDisplay(item);
                    }
                }

                this.UpdateYAxisLimits();
                this.YAxis.Reset();
                this.PlotModel.InvalidatePlot(true);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Called when the memory data needs to be saved.
        /// </summary>
        private void OnSaveMemoryData()
        {
            string filename;
            if (!this.calvoBexPromptService.SelectOutputFile("CALVOBEX_DataLogUploadCommand_Title", new string[] { "CALVOBEX_DataLogUploadCommand_CommandFile" }, new string[] { ".pdl" }, ".pdl", string.Empty, out filename))
            {
                return;
            }

            try
            {
                var path = this.FileName;
                // Any existing target file is removed first because File.Copy without overwrite
                // throws when the target exists.
                FileUtils.DeleteFile(filename);
                // Copies the file at SourceName, so saving relies on the log being backed by that
                // file.
                File.Copy(path, filename);
            }
            catch (Exception ex)
            {
                this.notificationService.DisplayError(ex, true);
            }
        }

        /// <summary>
        /// Called when the frequency plot command runs.
        /// </summary>
        /// <param name="item">Data type item to be used for command.</param>
        private void OnFrequencyPlotDisplay(DataTypeItem item)
        {
            var fftDataLog = item.FFTDataSet;
            // The frequency result is cached on the item and computed only once per item.
            if (item.FFTDataSet== null)
            {
                var parameters = new DataLogFFTArguments(this.dataLog, item.DataType);

                // When the command refuses the arguments, nothing is cached, so a later call tries
                // again.
                if (!this.fFTCommand.CanExecute(parameters))
                {
                    return;
                }

                this.fFTCommand.Execute(parameters);
                fftDataLog = parameters.Result;
                item.FFTDataSet = fftDataLog;
            }

            // The command may leave Result null, in which case no view is opened.
            if (fftDataLog != null)
            {
                this.viewDataLogHelper(this.dataLogSource, fftDataLog);
            }
        }

        /// <summary>
        /// Called when the property changes for the item in the data type collection.
        /// </summary>
        /// <param name="sender">Sender of the collection changed event.</param>
        /// <param name="e">Event arguments for the collection changed event.</param>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as DataTypeItem;
            if (item == null)
            {
                return;
            }

            if (e.PropertyName == "IsDisplayed")
            {
                if (item.IsDisplayed)
                {
                    this.AddLineSeriesToDisplay(item);
                }
                else
                {
                    // Only one of the pair is in the plot at any time; removing both covers either
                    // mode.
                    if (this.dataTypeRegularSeriesMap.ContainsKey(item))
                    {
                        var lineSeries = this.dataTypeRegularSeriesMap[item];
                        this.PlotModel.Series.Remove(lineSeries.Item1);
                        this.PlotModel.Series.Remove(lineSeries.Item2);
                    }
                }

                this.UpdateYAxisLimits();
                this.DataTypeDisplayChanged?.Invoke(item);
            }
        }

        /// <summary>
        /// Adds a line series to display for a data type item.
        /// </summary>
        /// <param name="dataTypeItem">Data type item to display.</param>
        private void AddLineSeriesToDisplay(DataTypeItem dataTypeItem)
        {
            LineSeries ls;
            // Both series are built once per item and reused afterwards, so switching modes never
            // recomputes points.
            if (this.dataTypeRegularSeriesMap.ContainsKey(dataTypeItem))
            {
                var typeSeries = this.dataTypeRegularSeriesMap[dataTypeItem];

                // Item1 holds raw values and Item2 normalized, matching the tuple built below.
                ls = this.IsDataNormalized ? typeSeries.Item2 : typeSeries.Item1;
            }
            else
            {
                LineSeries regularLineSeries;
                LineSeries normalizedLineSeries;
                this.CreateLineSeries(dataTypeItem, out regularLineSeries, out normalizedLineSeries);

                ls = this.IsDataNormalized ? normalizedLineSeries : regularLineSeries;

                this.dataTypeRegularSeriesMap.Add(dataTypeItem, new Tuple<LineSeries, LineSeries>(regularLineSeries, normalizedLineSeries));
            }

            this.PlotModel.Series.Add(ls);
        }

        /// <summary>
        /// Called when the working source changes.
        /// </summary>
        /// <param name="sender">Sender of the property changed event.</param>
        /// <param name="e">Event arguments for the property changed event.</param>
        private void WorkingSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The IExtendedFrequencyDomainDisplayService can run data log commands. Thus, they work as expected, but the display of the
            // popup button in the UI is not changed when the working value changes.
            this.BeginInvoke(UpdateStates);
        }

        /// <summary>
        /// Creates the line series for a data type *WITHIN* a data log.
        /// </summary>
        /// <param name="dataTypeItem">Data type item to create series for.</param>
        /// <param name="defaultLineSeries">Non-normalized output series.</param>
        /// <param name="normalizedLineSeries">Normalized output series.</param>
        private void CreateLineSeries(DataTypeItem dataTypeItem, out LineSeries defaultLineSeries, out LineSeries normalizedLineSeries)
        {
            string name = dataTypeItem.DataType?.Description ?? string.Empty;

            // Regular line series
            defaultLineSeries = new LineSeries();
            var points = dataTypeItem.DataType.Data.Select(d => new DataPoint(d.Reference, d.Value)).ToArray();
            defaultLineSeries.Points.AddRange(points);
            defaultLineSeries.Color = OxyColor.FromRgb(dataTypeItem.Color.R, dataTypeItem.Color.G, dataTypeItem.Color.B);
            defaultLineSeries.SeriesGroupName = name;
            
            // Normalize min/max values
            double min = dataTypeItem.DataType.Minimum;
            double max = dataTypeItem.DataType.Maximum;

            // Normalized line series
            normalizedLineSeries = new LineSeries();
            points = dataTypeItem.DataType.Data.Select(d => new DataPoint(d.Reference, ComputeNormalizedValue(min, max, d.Value))).ToArray();
            normalizedLineSeries.Points.AddRange(points);
            normalizedLineSeries.Color = OxyColor.FromRgb(dataTypeItem.Color.R, dataTypeItem.Color.G, dataTypeItem.Color.B);
            normalizedLineSeries.SeriesGroupName = name;
        }

        /// <summary>
        /// Computes the normalized value.
        /// </summary>
        /// <param name="min">Known min.</param>
        /// <param name="max">Known max.</param>
        /// <param name="value">Value to normalize.</param>
        /// <returns>Normalized value.</returns>
        private double ComputeNormalizedValue(double min, double max, double value)
        {
            // A flat signal gives 100 when its value is positive and 0 otherwise, avoiding a
            // division by zero.
            if (max - min == 0)
            {
                return min > 0 ? 100 : 0;
            }

            // Maps min to 0 and max to 100; with min 2 and max 12, a value of 7 gives 50.
            return 100 * ((value - min) / (max - min));
        }

        /// <summary>
        /// Updates the interaction mode enum onto the plot controller.
        /// </summary>
        private void UpdateInteractionMode()
        {
            // Both track commands and the left button are unbound first so a switch between modes
            // leaves no stale left-button binding.
            this.PlotController.Unbind(PlotCommands.SnapTrack);
            this.PlotController.Unbind(this.allResultsTrack);
            this.PlotController.UnbindMouseDown(OxyMouseButton.Left);

            switch (this.interactionMode)
            {
                case DataLogInteractionMode.Default:
                    this.PlotController.BindMouseDown(OxyMouseButton.Left, PlotCommands.SnapTrack);
                    this.PlotController.BindMouseDown(OxyMouseButton.Right, PlotCommands.PanAt);
                    break;
                case DataLogInteractionMode.AllValues:
                    this.PlotController.BindMouseDown(OxyMouseButton.Left, this.allResultsTrack);
                    this.PlotController.BindMouseDown(OxyMouseButton.Right, PlotCommands.PanAt);
                    break;
                case DataLogInteractionMode.RangeSelection:
                    // The left button stays unbound in this mode.
                    this.PlotController.BindMouseDown(OxyMouseButton.Right, PlotCommands.PanAt);
                    break;
                case DataLogInteractionMode.Pan:
                    this.PlotController.BindMouseDown(OxyMouseButton.Left, PlotCommands.PanAt);
                    break;
            }

            foreach (var dataType in this.DataTypes)
            {
                // Per-item selected values are shown only while every value is tracked at once.
                dataType.IsSelectedValueDisplayed = this.interactionMode == DataLogInteractionMode.AllValues;
            }

            // Middle-button zoom is bound the same way in every mode.
            this.PlotController.BindMouseDown(OxyMouseButton.Middle, PlotCommands.ZoomRectangle);
        }

        /// <summary>
        /// Updates the selected value.
        /// </summary>
        /// <param name="dataName">Data type name.</param>
        /// <param name="value">Data type value.</param>
        private void UpdateSelectedValue(string dataName, double value)
        {
            // The first item whose description matches is updated; names not found are ignored.
            var dataTypeItem = this.DataTypes.FirstOrDefault(dt => dt.DataType.Description == dataName);

            if (dataTypeItem == null)
            {
                return;
            }

            dataTypeItem.SelectedValue = value;
        }

        /// <summary>
        /// Records the settings.
        /// </summary>
        private void RecordSettings()
        {
            var displaySettings =
                new DataLogDisplaySettings()
                    {
                        Source = this.Source,
                        InteractionMode = this.InteractionMode,
                        DataNames = this.DataTypes.Select(dt => dt.DataType.Description).ToArray(),
                        DataDisplayedFlag = this.DataTypes.Select(dt => dt.IsDisplayed).ToArray(),
                        XAxisMinimum = this.XAxis.Minimum,
                        XAxisMaximum = this.XAxis.Maximum,
                        XAxisAbsoluteMinimum = this.XAxis.AbsoluteMinimum,
                        XAxisAbsoluteMaximum = this.XAxis.AbsoluteMaximum,
                        IsNormalized = this.IsDataNormalized,
                    };
            this.dataLogDisplaySettingsService.Register(displaySettings);
        }

        /// <summary>
        /// Called when the resources are being disposed.
        /// </summary>
        /// <param name="disposing">Whether or not the method is being called as a result of disposing rather than finalizing.</param>
        protected override void Dispose(bool disposing)
        {
            this.workingSource.PropertyChanged -= WorkingSource_PropertyChanged;
            // Settings are recorded on dispose, so the last state of the view is what is restored
            // next time.
            this.RecordSettings();

            base.Dispose(disposing);
        }
        #endregion
    }
}
