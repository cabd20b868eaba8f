/*
 * Turns the pick and place settings into project data and into run-sequence statements.
 * CreateGpoData fills one list by running CreatePositionData for the pick side and then the place
 * side. Each side adds either a single Cartesian location or a pallet frame with its taught
 * points, plus a profile. UpdateRunState adds statements to a sequence state, again pick before
 * place, choosing carrier statements when the approach is a vertical carrier and plain pick or
 * place statements otherwise. Both paths derive pallet location names from the pallet name through
 * GetFrameLocationNames, so the home location a statement links to is the one CreatePositionData
 * wrote.
 */
using System.Collections.Generic;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Robot.PalletTeach;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Projects = Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Common.Code.Processes.PickPlace
{
    /// <summary>
    /// Interaction logic for the Pick or Place Process Sample Wizard Command.
    /// </summary>
    public class PickPlaceGenerateCommand : GenerateCommandBase<PickPlaceApplicationSampleSettings>
    {
		#region Private Fields

        /// <summary>
        /// Used to create the pick, place, carrier and pallet-index statements when the run state
        /// is built; it is also passed to the base.
        /// </summary>
        private readonly IStatementRegistry statementRegistry;

		#endregion

        #region ~Ctor

        /// <summary>
        /// Constructs the application sample.
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="logService"></param>
        /// <param name="statementRegistry"></param>
        /// <param name="applicationSampleProjectFileGenerator"></param>
        /// <param name="pickPlaceApplicationSampleProcess"></param>
        /// <param name="jogControlManager"></param>
        /// <param name="projectManager"></param>
        /// <param name="gpoDataManager"></param>
        /// <param name="sequenceDataManager"></param>
        /// <param name="visualDisplayDataManager"></param>
        /// <param name="settings"></param>
        public PickPlaceGenerateCommand(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator, PickPlaceApplicationSampleProcess pickPlaceApplicationSampleProcess, JogControlManager jogControlManager, ProjectManager projectManager, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager, VisualDisplayDataManager visualDisplayDataManager, PickPlaceApplicationSampleSettings settings)
            : base(languageService, logService, statementRegistry, applicationSampleProjectFileGenerator, pickPlaceApplicationSampleProcess, jogControlManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, settings)
        {
            this.statementRegistry = statementRegistry;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns pick data first and place data second in one array. For a static pick and a
        /// static place the order is location, profile, location, profile.
        /// </summary>
        protected override GplProjectData[] CreateGpoData(string gpoFileName)
        {
            var dataList = new List<GplProjectData>();

			//Pick
            CreatePositionData(gpoFileName, dataList, Settings.PickProperties);

            //Place
			CreatePositionData(gpoFileName, dataList, Settings.PlaceProperties);

            return dataList.ToArray();
        }

        /// <summary>
        /// Appends to the given list rather than returning, so the caller controls the order of
        /// pick and place entries. A mode other than Static or StaticPallet adds nothing here
        /// except the profile.
        /// </summary>
        private void CreatePositionData(string gpoFileName, List<GplProjectData> list, PickPlaceProperties properties)
        {
			switch (properties.Mode)
			{
				case PickPlaceMode.Static:

					// Static mode writes one Cartesian location from the taught position and
					// configuration, under the position name that the statements later link to.
					var locationData = new Projects.Variables.LocationData(gpoFileName)
					{
						Name = properties.PositionName,
						Type = Projects.Variables.LocationType.Cartesian,
						CartesianLocation = properties.Position,
						Config = properties.Configuration
					};

					list.Add(locationData);
					// Only items passed to AddToScene are also shown in the scene. In pallet mode
					// that is the frame and the home location, not the taught origin, X, Y or Z
					// points.
					AddToScene(locationData);

					break;
				case PickPlaceMode.StaticPallet:

					var palletName = properties.PalletProperties.PalletName;

					//Create Frame
					GplVector origin = null;
					GplVector x = null;
					GplVector y = null;

					// OriginX builds the frame from the origin and X alone. OriginXY and OriginXYZ
					// both build it from the origin, X and Y, so the Z point never shapes the
					// frame.
					switch (properties.PalletProperties.Mode)
					{
						case PalletMode.OriginX:
						{
							PalletTeachProcess.Calculate1DPallet(properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition, out origin, out x, out y);
							break;
						}
						case PalletMode.OriginXY:
						case PalletMode.OriginXYZ:
						{
							PalletTeachProcess.Calculate2DPallet(properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition, properties.PalletProperties.YPosition, out origin, out x, out y);
							break;
						}
					}

					// If the pallet mode matches no case above, origin, x and y stay null when the
					// transform is built.
					var transform = new GplTransform(origin, x, y);

					// The frame takes the pallet name, which the statements also use as their
					// pallet link, and the calculated transform as its offset.
					var frameData = new Projects.Variables.FrameData(gpoFileName)
					{
						Name = palletName,
						Offset = transform,
						FrameType = Projects.Variables.FrameType.PalletFrame,
					};

					list.Add(frameData);
					AddToScene(frameData);

					// Slot counts and pitches are set per taught axis: rows from X, columns from
					// Y, layers from Z. Each pitch comes from CalculateSpacing on the origin, the
					// axis end point and that axis's slot count, narrowed to float. Axes that a
					// mode does not teach are not assigned here.
					switch (properties.PalletProperties.Mode)
					{
						case PalletMode.OriginX:
							frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
							frameData.PalletPitchRow = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition, properties.PalletProperties.XNumberOfSlots);
							break;
						case PalletMode.OriginXY:
							frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
							frameData.PalletPitchRow = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition, properties.PalletProperties.XNumberOfSlots);
							frameData.PalletMaxColumns = properties.PalletProperties.YNumberOfSlots;
							frameData.PalletPitchColumn = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.YPosition, properties.PalletProperties.YNumberOfSlots);
							break;
						case PalletMode.OriginXYZ:
							frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
							frameData.PalletPitchRow = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition, properties.PalletProperties.XNumberOfSlots);
							frameData.PalletMaxColumns = properties.PalletProperties.YNumberOfSlots;
							frameData.PalletPitchColumn = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.YPosition, properties.PalletProperties.YNumberOfSlots);
							frameData.PalletMaxLayers = properties.PalletProperties.ZNumberOfSlots;
							frameData.PalletPitchLayer = (float)PalletTeachProcess.CalculateSpacing(properties.PalletProperties.OriginPosition, properties.PalletProperties.ZPosition, properties.PalletProperties.ZNumberOfSlots);
							break;
					}

					//Create locations
					PalletTeachProcess.GetFrameLocationNames(palletName, out var homeName, out var originName, out var xName, out var yName, out var zName);

					// The home point is the negated frame transform applied to the taught origin.
					// It is tagged with the frame as RefFrame, which makes it the only pallet
					// location tied to the frame.
					var originTransform = -transform * properties.PalletProperties.OriginPosition;
					var homeLocationData = new Projects.Variables.LocationData(gpoFileName)
					{
						Name = homeName,
						Type = Projects.Variables.LocationType.Cartesian,
						CartesianLocation = originTransform,
						Config = properties.Configuration,
						RefFrame = frameData.Name
					};
					list.Add(homeLocationData);
					AddToScene(homeLocationData);

					// The taught origin, X, Y and Z points are stored as entered, without a
					// reference frame. They are added only to the list, not to the scene.
					var originLocationData = new Projects.Variables.LocationData(gpoFileName)
					{
						Name = originName,
						Type = Projects.Variables.LocationType.Cartesian,
						CartesianLocation = properties.PalletProperties.OriginPosition,
						Config = properties.Configuration,
					};
					list.Add(originLocationData);

					var xLocationData = new Projects.Variables.LocationData(gpoFileName)
					{
						Name = xName,
						Type = Projects.Variables.LocationType.Cartesian,
						CartesianLocation = properties.PalletProperties.XPosition,
						Config = properties.Configuration,
					};
					list.Add(xLocationData);

					// The Y point is only written for the modes that teach one.
					if (properties.PalletProperties.Mode == PalletMode.OriginXY || properties.PalletProperties.Mode == PalletMode.OriginXYZ)
					{
						var yLocationData = new Projects.Variables.LocationData(gpoFileName)
						{
							Name = yName,
							Type = Projects.Variables.LocationType.Cartesian,
							CartesianLocation = properties.PalletProperties.YPosition,
							Config = properties.Configuration,
						};
						list.Add(yLocationData);
					}

					// The Z point is written only for OriginXYZ, the one mode that also sets the
					// layer count and pitch.
					if (properties.PalletProperties.Mode == PalletMode.OriginXYZ)
					{
						var zLocationData = new Projects.Variables.LocationData(gpoFileName)
						{
							Name = zName,
							Type = Projects.Variables.LocationType.Cartesian,
							CartesianLocation = properties.PalletProperties.ZPosition,
							Config = properties.Configuration,
						};
						list.Add(zLocationData);
					}

					break;
			}

			//Profile
			var profileData = new Projects.Variables.ProfileData(gpoFileName)
			{
				Name = properties.ProfileName
			};
			// A profile entry is appended on every call, whatever the mode, under the profile name
			// that the statements link to.
			list.Add(profileData);
        }

        /// <summary>
        /// Pick statements are added before place statements. Each side picks its statement family
        /// from its own IsVerticalCarrier flag, so a carrier pick can be paired with a plain place.
        /// </summary>
        protected override void UpdateRunState(ISequenceState state)
        {
			//Pick
			var pickProperties = Settings.PickProperties;

			if (pickProperties.ApproachProperties.IsVerticalCarrier)
			{
				UpdateRunState_CarrierPickPlace(state, true, pickProperties);
			}
			else
			{
				UpdateRunState_PickPlace(state, true, pickProperties);
			}

			//Place
			var placeProperties = Settings.PlaceProperties;

			if (placeProperties.ApproachProperties.IsVerticalCarrier)
			{
				UpdateRunState_CarrierPickPlace(state, false, placeProperties);
			}
			else
			{
				UpdateRunState_PickPlace(state, false, placeProperties);
			}
        }

		/// <summary>
		/// Builds one pick or place statement with profile, approach height and approach mode, adds
		/// it to the state, then sets its location by mode. In pallet mode a pallet-index statement
		/// follows it, so the state order is pick or place, then index.
		/// </summary>
		private void UpdateRunState_PickPlace(ISequenceState state, bool isPick, PickPlaceProperties settings)
        {
			if (isPick)
			{
                //Pick
                var pickStatement = statementRegistry.CreateStatement<PickStatement>();
				// The profile is linked by name, so it must match the profile entry that
				// CreatePositionData writes for the same properties.
				pickStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(settings.ProfileName));
				pickStatement.SetInputArgument("Height", settings.ApproachProperties.ApproachHeight);
				// The approach mode follows IsWorldApproach, as it does for the place statement
				// below.
				var approachMode = settings.ApproachProperties.IsWorldApproach ? MoveApproachMode.WorldZ : MoveApproachMode.ToolZ;
				pickStatement.SetInputArgument("ApproachMode", approachMode);

                state.AddStatement(pickStatement);

				// If Mode is neither Static nor StaticPallet, no Location argument is set on the
				// statement.
				switch (settings.Mode)
				{
					case PickPlaceMode.Static:
						// Static mode links the location name that CreatePositionData wrote as the
						// single Cartesian location.
						pickStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(settings.PositionName));
						break;
					case PickPlaceMode.StaticPallet:
						//Pick
						var palletName = settings.PalletProperties.PalletName;
						// Only the home name is used; the origin, X, Y and Z names are discarded
						// here.
						PalletTeachProcess.GetFrameLocationNames(palletName, out var homeLocation, out var originLocation, out var xLocation, out var yLocation, out var zLocation);

						// Every pallet slot goes through the one home location; the following
						// pallet-index step moves the frame to its next index after each pick.
						pickStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(homeLocation));

						//PalletIndex
						var palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
						// The pallet link uses the pallet name, which is also the frame name that
						// CreatePositionData wrote.
						palletIndexStatement.SetInputArgument("Pallet", CreateLinkableType<GplPalletLink>(palletName));
						palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

						state.AddStatement(palletIndexStatement);

						break;
				}
			}
			else
			{
                //Place
                var placeStatement = statementRegistry.CreateStatement<PlaceStatement>();
				// Mirrors the pick branch with a place statement: same arguments, and in pallet
				// mode the same home location and next-index step.
				placeStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(settings.ProfileName));
				placeStatement.SetInputArgument("Height", settings.ApproachProperties.ApproachHeight);
				var approachMode = settings.ApproachProperties.IsWorldApproach ? MoveApproachMode.WorldZ : MoveApproachMode.ToolZ;
				placeStatement.SetInputArgument("ApproachMode", approachMode);

				state.AddStatement(placeStatement);

				switch (settings.Mode)
				{
					case PickPlaceMode.Static:
						placeStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(settings.PositionName));
						break;
					case PickPlaceMode.StaticPallet:
						//Place
						var palletName = settings.PalletProperties.PalletName;
						PalletTeachProcess.GetFrameLocationNames(palletName, out var homeLocation, out var originLocation, out var xLocation, out var yLocation, out var zLocation);

						// Place also targets the pallet home location, so pallet indexing applies
						// to placing just as it does to picking.
						placeStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(homeLocation));

						//PalletIndex
						var palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
						palletIndexStatement.SetInputArgument("Pallet", CreateLinkableType<GplPalletLink>(palletName));
						palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

						state.AddStatement(palletIndexStatement);

						break;
				}
			}
		}

		/// <summary>
		/// Carrier variant of the pick or place builder. Instead of one height and an approach
		/// mode, it passes separate tool-Z and world-Z distances from the carrier approach
		/// settings. Location handling and the pallet-index step follow the same rules as
		/// UpdateRunState_PickPlace.
		/// </summary>
		private void UpdateRunState_CarrierPickPlace(ISequenceState state, bool isPick, PickPlaceProperties settings)
        {
			if (isPick)
			{
                //Pick
                var pickStatement = statementRegistry.CreateStatement<CarrierPickStatement>();
				pickStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(settings.ProfileName));
				// Both distances are set on every carrier statement; the plain approach height and
				// IsWorldApproach are not used here.
				pickStatement.SetInputArgument("ToolZDistance", settings.ApproachProperties.CarrierToolApproachHeight);
				pickStatement.SetInputArgument("WorldZDistance", settings.ApproachProperties.CarrierWorldApproachHeight);

                state.AddStatement(pickStatement);

				switch (settings.Mode)
				{
					case PickPlaceMode.Static:
						pickStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(settings.PositionName));
						break;
					case PickPlaceMode.StaticPallet:
						//Pick
						var palletName = settings.PalletProperties.PalletName;
						PalletTeachProcess.GetFrameLocationNames(palletName, out var homeLocation, out var originLocation, out var xLocation, out var yLocation, out var zLocation);

						// As in the plain builder, pallet mode links the frame's home location and
						// then appends a next-index statement.
						pickStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(homeLocation));

						//PalletIndex
						var palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
						palletIndexStatement.SetInputArgument("Pallet", CreateLinkableType<GplPalletLink>(palletName));
						palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

						state.AddStatement(palletIndexStatement);

						break;
				}
			}
			else
			{
                //Place
                var placeStatement = statementRegistry.CreateStatement<CarrierPlaceStatement>();
				// The carrier place statement takes the same profile, distances and location rules
				// as the carrier pick above.
				placeStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(settings.ProfileName));
				placeStatement.SetInputArgument("ToolZDistance", settings.ApproachProperties.CarrierToolApproachHeight);
				placeStatement.SetInputArgument("WorldZDistance", settings.ApproachProperties.CarrierWorldApproachHeight);

				state.AddStatement(placeStatement);

				switch (settings.Mode)
				{
					case PickPlaceMode.Static:
						placeStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(settings.PositionName));
						break;
					case PickPlaceMode.StaticPallet:
						//Place
						var palletName = settings.PalletProperties.PalletName;
						PalletTeachProcess.GetFrameLocationNames(palletName, out var homeLocation, out var originLocation, out var xLocation, out var yLocation, out var zLocation);

						// Only the home name from GetFrameLocationNames is linked; the other names
						// are unused.
						placeStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(homeLocation));

						//PalletIndex
						var palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
						palletIndexStatement.SetInputArgument("Pallet", CreateLinkableType<GplPalletLink>(palletName));
						palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

						// Added after the place statement, so the pallet-index step follows it in
						// the state.
						state.AddStatement(palletIndexStatement);

						break;
				}
			}
		}
		#endregion
	}
}
