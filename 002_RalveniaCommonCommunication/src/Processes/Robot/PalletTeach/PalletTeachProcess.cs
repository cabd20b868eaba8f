using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Robot.PalletTeach
{
	/// <summary>
	/// Process for teaching pallet locations
	/// </summary>
	public class PalletTeachProcess : RobotProcessBase<PalletTeachSettings>
	{
		/// <summary>
		/// Log service
		/// </summary>
		private readonly ILogService logService;

		/// <summary>
		/// Identity transform
		/// </summary>
		private readonly GplTransform identityTransform;

		/// <summary>
		/// Project data
		/// </summary>
		private readonly IEnumerable<GplProjectData> projectData;

		/// <summary>
		/// Location teaching helper
		/// </summary>
		private readonly LocationTeachUtils helper;

		/// <summary>
		/// Calculated pallet frame data, set by previous process
		/// </summary>
		private readonly FrameData frameData;

		/// <summary>
		/// GetFrameLocationNames
		/// </summary>
		/// <param name="frameName"></param>
		/// <param name="originName"></param>
		/// <param name="xName"></param>
		/// <param name="yName"></param>
		/// <param name="zName"></param>
		/// <param name="robotAtOriginName"></param>
		public static void GetFrameLocationNames(string frameName, out string robotAtOriginName, out string originName, out string xName, out string yName, out string zName)
		{
			robotAtOriginName = frameName + "_robot_at_index";
			originName = frameName + "_origin";
			xName = frameName + "_x";
			yName = frameName + "_y";
			zName = frameName + "_z";
		}

		/// <summary>
		/// Calculates a 1D pallet from the given cartesian locations
		/// </summary>
		/// <param name="originLocation">Origin location</param>
		/// <param name="xLocation">X location</param>
		/// <param name="palletOrigin">Pallet origin</param>
		/// <param name="palletX">Pallet X axis</param>
		/// <param name="palletY">Pallet Y axis</param>
		public static void Calculate1DPallet(GplTransform originLocation, GplTransform xLocation, out GplVector palletOrigin, out GplVector palletX, out GplVector palletY)
		{
			// Out parameters are assigned on every path; these early nulls are overwritten just
			// below.
			palletOrigin = null;
			palletX = null;
			// A 1D pallet takes no Y point from the operator, so the third point needed to build a
			// frame is derived from the origin and X poses.
			palletOrigin = new GplVector(originLocation.X, originLocation.Y, originLocation.Z);
			palletX = new GplVector(xLocation.X, xLocation.Y, xLocation.Z);
			// The Y point is built in the frame of the origin: the X location is turned 90 degrees
			// about its first rotation axis and a point 100 units along its new X is taken, then
			// mapped back through the origin. Only the direction matters here; the 100 sets
			// nothing else.
			GplTransform palletYPointInFrameTransform = -originLocation * xLocation * new GplTransform(0, 0, 0, 90, 0, 0) * new GplTransform(100, 0, 0);
			GplTransform palletYPointTransform = originLocation * palletYPointInFrameTransform;
			palletY = new GplVector(palletYPointTransform.X, palletYPointTransform.Y, palletYPointTransform.Z);
		}


		/// <summary>
		/// Calculates a 2D pallet from the given cartesian locations
		/// </summary>
		/// <param name="originLocation">Origin location</param>
		/// <param name="xLocation">X location</param>
		/// <param name="yLocation">Y location</param>
		/// <param name="palletOrigin">Pallet origin</param>
		/// <param name="palletX">Pallet X axis</param>
		/// <param name="palletY">Pallet Y axis</param>
		public static void Calculate2DPallet(GplTransform originLocation, GplTransform xLocation, GplTransform yLocation, out GplVector palletOrigin, out GplVector palletX, out GplVector palletY)
		{
			palletOrigin = new GplVector(originLocation.X, originLocation.Y, originLocation.Z);
			palletX = new GplVector(xLocation.X, xLocation.Y, xLocation.Z);
			palletY = new GplVector(yLocation.X, yLocation.Y, yLocation.Z);
		}

		/// <summary>
		/// Calculates the spacing along a pallet axis given the number of slots
		/// </summary>
		/// <param name="origin">origin point</param>
		/// <param name="spanLocation">point along the axis in the positive direction</param>
		/// <param name="numberOfSlots">number of slots</param>
		/// <returns>Spacing, or 0 if numberOfSlots &lt;= 1</returns>
		public static double CalculateSpacing(GplTransform origin, GplTransform spanLocation, int numberOfSlots)
		{
			// With one slot or none there is no gap to divide by, so spacing is 0 rather than a
			// division by zero or a negative count.
			if (numberOfSlots <= 1)
			{
				return 0;
			}
			// Spacing is the straight-line distance divided by the gaps between slots. Example:
			// points 200 apart with 5 slots give 200 / 4 = 50.
			return GplTransform.DistanceBetween(origin, spanLocation) / ((double)(numberOfSlots - 1));
		}

		/// <summary>
		/// Command for recording the robot at origin location
		/// </summary>
		public ReadRobotPositionCommand RecordOriginCommand { get; private set; }

		/// <summary>
		/// Command for recording the robot at positive X
		/// </summary>
		public ReadRobotPositionCommand RecordPositiveXCommand { get; private set; }

		/// <summary>
		/// Command for recording the robot at positive Y
		/// </summary>
		public ReadRobotPositionCommand RecordPositiveYCommand { get; private set; }

		/// <summary>
		/// Command for recording the robot at positive Z
		/// </summary>
		public ReadRobotPositionCommand RecordPositiveZCommand { get; private set; }

		/// <summary>
		/// Command for calculating the pallet
		/// </summary>
		public DelegateCommand CalculatePalletCommand { get; private set; }

		/// <summary>
		/// Command for committing results to the project and frame
		/// </summary>
		public DelegateCommand CommitResultsCommand { get; private set; }

		/// <summary>
		/// All cartesian locations available
		/// </summary>
		public ExtendedObservableCollection<LocationData> AllLocations { get; private set; }

		/// <summary>
		/// Constructs a PalletTeachProcess
		/// </summary>
		/// <param name="languageService"></param>
		/// <param name="logService"></param>
		/// <param name="controllerHelper"></param>
		/// <param name="robotNumber"></param>
		/// <param name="projectData"></param>
		/// <param name="frameData"></param>
		public PalletTeachProcess(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber, IEnumerable<GplProjectData> projectData, FrameData frameData)
			: this(languageService, logService, new RobotProcessControllerDriver(controllerHelper, robotNumber), projectData, frameData)
		{
		}

		/// <summary>
		/// Constructs a PalletTeachProcess
		/// </summary>
		/// <param name="languageService"></param>
		/// <param name="logService"></param>
		/// <param name="robotProcessDriver"></param>
		/// <param name="projectData"></param>
		/// <param name="frameData"></param>
		public PalletTeachProcess(ILanguageService languageService, ILogService logService, IRobotProcessDriver robotProcessDriver, IEnumerable<GplProjectData> projectData, FrameData frameData)
			: base(languageService, logService, robotProcessDriver)
		{
			this.logService = logService;
			this.projectData = projectData;
			helper = new LocationTeachUtils(projectData);
			this.frameData = frameData;
			Settings = new PalletTeachSettings(languageService, logService);
			// Rows, columns and layers from the existing frame map to the X, Y and Z slot counts,
			// and the same mapping is used when writing back on commit.
			Settings.XNumberOfSlots = frameData.PalletMaxRows;
			Settings.YNumberOfSlots = frameData.PalletMaxColumns;
			Settings.ZNumberOfSlots = frameData.PalletMaxLayers;
			// The mode is set before the locations are gathered, since the mode decides which
			// points are used later.
			InitializePalletDimensions();
			AllLocations = new ExtendedObservableCollection<LocationData>();
			InitializeLocations();
			// Built last; CanCalculatePallet compares points against this identity transform.
			identityTransform = new GplTransform();
		}

		/// <summary>
		/// Initializes the process
		/// </summary>
		protected override void OnInitialize()
		{
			// Linked location variables are only looked up or created for a frame that is not an
			// array.
			if (!frameData.IsArray)
			{
				InitializeLinkedLocations();
			}

			base.OnInitialize();
		}

		/// <summary>
		/// Initializes the commands
		/// </summary>
		protected override void InitializeCommands()
		{
			CalculatePalletCommand = new DelegateCommand(OnCalculatePallet, CanCalculatePallet);
			CalculatePalletCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			CommitResultsCommand = new DelegateCommand(OnCommitResults, CanCommitResults);
			CommitResultsCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			RecordOriginCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 0, (index, toolTransform, location) => OnRecord(index, toolTransform, location));
			RecordOriginCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			RecordPositiveXCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 1, (index, toolTransform, location) => OnRecord(index, toolTransform, location));
			RecordPositiveXCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			RecordPositiveYCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 2, (index, toolTransform, location) => OnRecord(index, toolTransform, location));
			RecordPositiveYCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			RecordPositiveZCommand = new ReadRobotPositionCommand(logService, RobotProcessDriver, 3, (index, toolTransform, location) => OnRecord(index, toolTransform, location));
			RecordPositiveZCommand.ErrorDetected += (sender, ex) =>
			{
				OnErrorDetected(ex);
			};

			base.InitializeCommands();
		}

		/// <summary>
		/// Updates the command states
		/// </summary>
		protected override void UpdateCommandStates()
		{
			base.UpdateCommandStates();
			// The commit command is not refreshed here; SettingChanged refreshes it when
			// IsComplete changes through a setting.
			CalculatePalletCommand.RaiseCanExecuteChanged();
			RecordOriginCommand.RaiseCanExecuteChanged();
			RecordPositiveXCommand.RaiseCanExecuteChanged();
			RecordPositiveYCommand.RaiseCanExecuteChanged();
			RecordPositiveZCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Triggers recalculating when certain settings change
		/// </summary>
		/// <param name="propertyName"></param>
		protected override void SettingChanged(string propertyName)
		{
			base.SettingChanged(propertyName);
			if (propertyName == "XLocation" ||
				propertyName == "YLocation" ||
				propertyName == "ZLocation" ||
				propertyName == "OriginLocation" ||
				propertyName == "XNumberOfSlots" ||
				propertyName == "YNumberOfSlots" ||
				propertyName == "ZNumberOfSlots")
			{
				// Any change to a point or slot count makes an earlier result stale, which also
				// disables commit until the pallet is recalculated.
				IsComplete = false;
			}

			if (propertyName == "OriginLocationSource")
			{
				// Picking a source location copies its resolved position into the matching point,
				// which in turn clears IsComplete through the check above.
				ResolvePosition(Settings.OriginLocationSource, t => { Settings.OriginLocation = t; });
			}

			if (propertyName == "XLocationSource")
			{
				ResolvePosition(Settings.XLocationSource, t => { Settings.XLocation = t; });
			}

			if (propertyName == "YLocationSource")
			{
				ResolvePosition(Settings.YLocationSource, t => { Settings.YLocation = t; });
			}

			if (propertyName == "ZLocationSource")
			{
				ResolvePosition(Settings.ZLocationSource, t => { Settings.ZLocation = t; });
			}

			// Command states are refreshed on every setting change, because both depend on points,
			// mode and IsComplete.
			CalculatePalletCommand.RaiseCanExecuteChanged();
			CommitResultsCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Initialize the list of locations available to the wizard
		/// </summary>
		private void InitializeLocations()
		{
			IEnumerable<LocationData> filteredLocations = projectData
				.OfType<LocationData>()
				.Where(l => l.Type == LocationType.Cartesian);
			AllLocations.AddRange(filteredLocations);
		}

		/// <summary>
		/// Initializes the locations which are linked to variables
		/// </summary>
		private void InitializeLinkedLocations()
		{
			GetFrameLocationNames(frameData.ReferenceName, out string robotAtOriginName, out string originName, out string xName, out string yName, out string zName);
			SetSource(projectData, originName, (l) => Settings.OriginLocationSource = l, () => Settings.OriginLocationSourceCreated = true);
			SetSource(projectData, xName, (l) => Settings.XLocationSource = l, () => Settings.XLocationSourceCreated = true);
			// The Y and Z sources are linked in every mode, but commit writes them only in the
			// modes that use them.
			SetSource(projectData, yName, (l) => Settings.YLocationSource = l, () => Settings.YLocationSourceCreated = true);
			SetSource(projectData, zName, (l) => Settings.ZLocationSource = l, () => Settings.ZLocationSourceCreated = true);
			SetSource(projectData, robotAtOriginName, (l) => Settings.RobotAtOriginSource = l, () => Settings.RobotAtOriginSourceCreated = true);
		}

		/// <summary>
		/// Initializes the pallet dimensions based on the existing frame
		/// </summary>
		private void InitializePalletDimensions()
		{
			// A pallet with more than one column is two or three dimensional; only then is the
			// layer count checked to pick three.
			if (frameData.PalletMaxColumns > 1)
			{
				if (frameData.PalletMaxLayers > 1)
				{
					Settings.Mode = PalletTeachMode.ThreeDimensionalPallet;
				}
				else
				{
					Settings.Mode = PalletTeachMode.TwoDimensionalPallet;
				}
			}
			else
			{
				Settings.Mode = PalletTeachMode.OneDimensionalPallet;
			}
		}

		/// <summary>
		/// Sets the source to an existing location, or (if one does not exist) creates one, sets it, and sets the 'created' flag
		/// </summary>
		/// <param name="projectData">Project data</param>
		/// <param name="name">Location name</param>
		/// <param name="setter">Delegate which sets the source if not null</param>
		/// <param name="created">Called if the location is created</param>
		private void SetSource(IEnumerable<GplProjectData> projectData, string name, Action<LocationData> setter, Action created)
		{
			// The first project item with a matching name is used; a duplicate name beyond it is
			// ignored.
			GplProjectData item = projectData.FirstOrDefault(d => d.Name == name);
			if (item == null)
			{
				// A missing location is created in the frame's file and added only to
				// AllLocations; the created flag lets later code tell it from an existing
				// variable.
				LocationData newLocation = new LocationData(frameData.FileName);
				newLocation.Name = name;
				AllLocations.Add(newLocation);
				item = newLocation;
				created();
			}

			// An existing item that is not a location, or is an array, is left unlinked and the
			// setter is not called.
			if (item is LocationData location && !location.IsArray)
			{
				setter(location);
			}
		}

		/// <summary>
		/// Resolves a position from a cartesian location
		/// </summary>
		/// <param name="locationData">Source location</param>
		/// <param name="setter">Delegate which sets the calculated location</param>
		private void ResolvePosition(LocationData locationData, Action<GplTransform> setter)
		{
			if (locationData == null)
			{
				return;
			}

			// When the source cannot be resolved, the current setting is left as it was and no
			// error is raised.
			LocationTeachStatus status = helper.ResolvePosition(locationData, out GplTransform output);
			if (status == LocationTeachStatus.Success)
			{
				setter(output);
			}
		}

		/// <summary>
		/// Checks whether the pallet can be calculated
		/// </summary>
		/// <returns></returns>
		private bool CanCalculatePallet()
		{
			// Enabled once every point the mode uses has been taught, that is none of them is
			// still the identity transform; ValidatePoints then checks their spacing.
			return !GetTransforms().Any(t => GplTransform.DistanceBetween(identityTransform, t) <= 0);
		}

		/// <summary>
		/// Calculates the pallet
		/// </summary>
		private void OnCalculatePallet()
		{
			ValidatePoints();
			GplVector palletOrigin = null;
			GplVector palletX = null;
			GplVector palletY = null;
			switch (Settings.Mode)
			{
				case PalletTeachMode.OneDimensionalPallet:
					Calculate1DPallet(Settings.OriginLocation, Settings.XLocation, out palletOrigin, out palletX, out palletY);
					break;
				case PalletTeachMode.TwoDimensionalPallet:
				case PalletTeachMode.ThreeDimensionalPallet:
					Calculate2DPallet(Settings.OriginLocation, Settings.XLocation, Settings.YLocation, out palletOrigin, out palletX, out palletY);
					break;
			}

			// Frame is built from origin, a point on X and a point in the XY plane, in that order.
			GplTransform targetFrame = new GplTransform(palletOrigin, palletX, palletY);
			var result = helper.CalculatePosition(frameData, targetFrame, out GplTransform calculatedFrame);
			// A failed conversion throws before any result is stored, so the calculated frame,
			// spacings and IsComplete keep their earlier values.
			if (result != LocationTeachStatus.Success)
			{
				throw new InvalidOperationException(TranslateEnumeration(result));
			}
			Settings.CalculatedFrame = calculatedFrame;

			switch (Settings.Mode)
			{
				case PalletTeachMode.OneDimensionalPallet:
					Settings.CalculatedXSpacing = CalculateSpacing(Settings.OriginLocation, Settings.XLocation, Settings.XNumberOfSlots);
					break;
				case PalletTeachMode.TwoDimensionalPallet:
					Settings.CalculatedXSpacing = CalculateSpacing(Settings.OriginLocation, Settings.XLocation, Settings.XNumberOfSlots);
					Settings.CalculatedYSpacing = CalculateSpacing(Settings.OriginLocation, Settings.YLocation, Settings.YNumberOfSlots);
					break;
				case PalletTeachMode.ThreeDimensionalPallet:
					Settings.CalculatedXSpacing = CalculateSpacing(Settings.OriginLocation, Settings.XLocation, Settings.XNumberOfSlots);
					Settings.CalculatedYSpacing = CalculateSpacing(Settings.OriginLocation, Settings.YLocation, Settings.YNumberOfSlots);
					Settings.CalculatedZSpacing = CalculateSpacing(Settings.OriginLocation, Settings.ZLocation, Settings.ZNumberOfSlots);
					break;
			}

			// Set last, so commit only becomes possible after the frame and every spacing for the
			// mode have been stored.
			IsComplete = true;
		}

		/// <summary>
		/// Checks whether commit results can be executed
		/// </summary>
		/// <returns></returns>
		private bool CanCommitResults() => IsComplete;

		/// <summary>
		/// Commits the results to the target frame
		/// </summary>
		private void OnCommitResults()
		{
			// The frame offset is written first; linked locations below are then made relative
			// using the helper.
			frameData.Offset = Settings.CalculatedFrame;
			switch (Settings.Mode)
			{
				case PalletTeachMode.OneDimensionalPallet:
					frameData.PalletMaxRows = Settings.XNumberOfSlots;
					frameData.PalletPitchRow = (float)Settings.CalculatedXSpacing;
					// Unused dimensions are reset to a single slot with zero pitch so values left
					// from a larger pallet do not remain.
					frameData.PalletMaxColumns = 1;
					frameData.PalletPitchColumn = 0;
					frameData.PalletMaxLayers = 1;
					frameData.PalletPitchLayer = 0;
					UpdateIfDefined(Settings.OriginLocationSource, Settings.OriginLocation);
					UpdateIfDefined(Settings.XLocationSource, Settings.XLocation);
					break;
				case PalletTeachMode.TwoDimensionalPallet:
					frameData.PalletMaxRows = Settings.XNumberOfSlots;
					frameData.PalletPitchRow = (float)Settings.CalculatedXSpacing;
					frameData.PalletMaxColumns = Settings.YNumberOfSlots;
					frameData.PalletPitchColumn = (float)Settings.CalculatedYSpacing;
					frameData.PalletMaxLayers = 1;
					frameData.PalletPitchLayer = 0;
					UpdateIfDefined(Settings.OriginLocationSource, Settings.OriginLocation);
					UpdateIfDefined(Settings.XLocationSource, Settings.XLocation);
					UpdateIfDefined(Settings.YLocationSource, Settings.YLocation);
					break;
				case PalletTeachMode.ThreeDimensionalPallet:
					frameData.PalletMaxRows = Settings.XNumberOfSlots;
					frameData.PalletPitchRow = (float)Settings.CalculatedXSpacing;
					frameData.PalletMaxColumns = Settings.YNumberOfSlots;
					frameData.PalletPitchColumn = (float)Settings.CalculatedYSpacing;
					frameData.PalletMaxLayers = Settings.ZNumberOfSlots;
					frameData.PalletPitchLayer = (float)Settings.CalculatedZSpacing;
					UpdateIfDefined(Settings.OriginLocationSource, Settings.OriginLocation);
					UpdateIfDefined(Settings.XLocationSource, Settings.XLocation);
					UpdateIfDefined(Settings.YLocationSource, Settings.YLocation);
					UpdateIfDefined(Settings.ZLocationSource, Settings.ZLocation);
					break;
			}

			LocationData robotAtOriginSource = Settings.RobotAtOriginSource;
			if (robotAtOriginSource != null)
			{
				// The robot-at-origin variable is moved into the taught frame before its location
				// is made relative, so the conversion uses this frame.
				robotAtOriginSource.RefFrame = frameData.ReferenceName;
				UpdateIfDefined(Settings.RobotAtOriginSource, Settings.OriginLocation);
			}
		}
		/// <summary>
		/// Stores the transform in the location relative to its own frame; a null location is
		/// skipped, and a failed conversion throws, possibly after earlier locations in the same
		/// commit were already updated.
		/// </summary>
		private void UpdateIfDefined(LocationData locationData, GplTransform transform)
		{
			if (locationData == null)
			{
				return;
			}

			LocationTeachStatus status = helper.GetRelativeLocation(locationData, transform, out GplTransform relativeTransform);
			if (status != LocationTeachStatus.Success)
			{
				throw new InvalidOperationException(TranslateEnumeration(status));
			}
			locationData.CartesianLocation = relativeTransform;
		}

		/// <summary>
		/// Validates the points
		/// </summary>
		private void ValidatePoints()
		{
			GplTransform[] transforms = GetTransforms();
			// The origin is always first in the array, so Skip(1) leaves only the axis points.
			var origin = transforms.First();
			// Every point after the origin must be at least 5 units from the origin; the minimum
			// distance is tested, so one close point rejects the whole set. Example: origin at
			// (0,0,0) and X at (3,0,0) throws.
			if (transforms.Skip(1).Select(t => GplTransform.DistanceBetween(Settings.OriginLocation, t)).Min() < 5)
			{
				throw new ArgumentException(Translate("Common_FrameTeachProcess_PointsTooClose"));
			}
		}

		/// <summary>
		/// Gets list of transforms from settings
		/// </summary>
		/// <returns></returns>
		private GplTransform[] GetTransforms()
		{
			List<GplTransform> transforms = new List<GplTransform>();
			switch (Settings.Mode)
			{
				case PalletTeachMode.OneDimensionalPallet:
					transforms.Add(Settings.OriginLocation);
					transforms.Add(Settings.XLocation);
					break;
				case PalletTeachMode.TwoDimensionalPallet:
					transforms.Add(Settings.OriginLocation);
					transforms.Add(Settings.XLocation);
					transforms.Add(Settings.YLocation);
					break;
				case PalletTeachMode.ThreeDimensionalPallet:
					transforms.Add(Settings.OriginLocation);
					transforms.Add(Settings.XLocation);
					transforms.Add(Settings.YLocation);
					transforms.Add(Settings.ZLocation);
					break;
			}
			return transforms.ToArray();
		}

		/// <summary>
		/// Called when the command finishes running
		/// </summary>
		/// <param name="toolTransform"></param>
		/// <param name="location"></param>
		/// <param name="index"></param>
		private void OnRecord(int index, GplTransform toolTransform, GplTransform location)
		{
			// Recording finishes off the UI thread, so the setting is changed through BeginInvoke;
			// index 0 to 3 matches origin, X, Y and Z as passed to the record commands, and any
			// other index changes nothing.
			Action a = () =>
			{
				switch (index)
				{
					case 0:
						Settings.OriginLocation = location;
						break;
					case 1:
						Settings.XLocation = location;
						break;
					case 2:
						Settings.YLocation = location;
						break;
					case 3:
						Settings.ZLocation = location;
						break;
				}
			};
			BeginInvoke(a);
		}
	}
}
