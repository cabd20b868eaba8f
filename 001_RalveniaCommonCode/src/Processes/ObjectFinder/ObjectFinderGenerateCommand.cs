/*
 * Builds a vision-guided pick-and-place application sample from
 * ObjectFinderApplicationSampleSettings. The sample has three parts: project data (pick and place
 * locations, motion profiles and an optional pallet frame), sequence statements for the initial
 * and run states, and a vision project holding acquisition, object-finder and fiducial tools and
 * processes. The parts are tied together only by names taken from the settings. Locations and
 * profiles created in CreateGpoData, and tools and processes created in UpdateVision, are
 * referenced by those same names through CreateLinkableType in the generated statements. Renaming
 * a setting therefore changes both the item that is created and every statement that links to it.
 */
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Code.Statements.Standard.General;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Robot.PalletTeach;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Collections.Generic;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
    /// <summary>
    /// Application sample generator that uses ObjectFinder and Fiducials.
    /// </summary>
    public class ObjectFinderGenerateCommand : GenerateCommandBase<ObjectFinderApplicationSampleSettings>
    {
        /// <summary>
        /// These services are kept because this class uses them directly: the language and log
        /// services to build condition objects in UpdateRunState, and the statement registry to
        /// create every statement it emits.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IVisionEngineClientService visionEngineClientService;

        /// <summary>
        /// Every vision-project call in UpdateVision goes through this one helper, which is built
        /// once per command instance.
        /// </summary>
        private readonly VisionProjectClientHelper visionProjectClientHelper;

        /// <summary>
        /// Passes every dependency except visionEngineClientService on to the base class; that
        /// service is used here only to build the vision helper.
        /// </summary>
        public ObjectFinderGenerateCommand(
            ILanguageService languageService,
            ILogService logService,
            IStatementRegistry statementRegistry,
            IVisionEngineClientService visionEngineClientService,
            IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator,
            ObjectFinderApplicationSampleProcess applicationSampleProcess,
            JogControlManager jogControlManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            Ralvenia.Common.Code.DataTypes.Sequence.DataManagement.SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager,
            ObjectFinderApplicationSampleSettings settings) :
            base(
                languageService,
                logService,
                statementRegistry,
                applicationSampleProjectFileGenerator,
                applicationSampleProcess,
                jogControlManager,
                projectManager,
                gpoDataManager,
                sequenceDataManager,
                visualDisplayDataManager,
                settings)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.visionEngineClientService = visionEngineClientService;

            // The helper wraps the same client service that is injected, so it talks to the vision
            // engine through the injected connection.
            visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }

        /// <summary>
        /// Collects all pick entries first and then all place entries into one list. The result is
        /// returned as an array in that order.
        /// </summary>
        protected override GplProjectData[] CreateGpoData(string gpoFileName)
        {
            List<GplProjectData> list = new List<GplProjectData>();

            // Positions
            CreatePositionData(gpoFileName, list, Settings.PickProperties);
            // The two CreatePositionData overloads are chosen by the static type of the argument.
            // PickProperties is an ObjectFinderPickProperties and PlaceProperties is an
            // ObjectFinderPlaceProperties, as the locals in the run-state methods confirm.
            CreatePositionData(gpoFileName, list, Settings.PlaceProperties);

            return list.ToArray();
        }

        /// <summary>
        /// Adds six pick-side entries: picture location, picture profile, pick offset, pick
        /// location, pick profile and vision plane. Every location is Cartesian and shares the pick
        /// configuration. The pick location itself is written as GplTransform.Identity. The run
        /// state passes its name as the Location input of both GetTemplateLocation and Pick.
        /// </summary>
        private void CreatePositionData(string gpoFileName, List<GplProjectData> list, ObjectFinderPickProperties properties)
        {
            // Picture position.
            list.Add(new LocationData(gpoFileName)
            {
                Name = properties.VisionProperties.PicturePositionName,
                Type = LocationType.Cartesian,
                CartesianLocation = properties.VisionProperties.PicturePosition,
                Config = properties.Configuration
            });

            // Picture profile.
            list.Add(new ProfileData(gpoFileName)
            {
                Name = properties.VisionProperties.PictureProfileName
            });

            // Pick offset.
            GplTransform visionOffset = -properties.VisionPosition * properties.Position;
            // The offset is the negated vision position composed with the taught pick position. It
            // is saved under OffsetName, which RegisterTemplate in the initial state links as
            // PickOffset. Changing how it is computed changes the pick pose the registered
            // template carries.
            list.Add(new LocationData(gpoFileName)
            {
                Name = properties.OffsetName,
                Type = LocationType.Cartesian,
                CartesianLocation = visionOffset,
                Config = properties.Configuration
            });

            // Pick position.
            list.Add(new LocationData(gpoFileName)
            {
                Name = properties.PositionName,
                Type = LocationType.Cartesian,
                CartesianLocation = GplTransform.Identity,
                Config = properties.Configuration
            });

            // Pick profile.
            list.Add(new ProfileData(gpoFileName)
            {
                Name = properties.ProfileName
            });

            // Vision plane.
            list.Add(new LocationData(gpoFileName)
            {
                Name = properties.VisionPlaneName,
                Type = LocationType.Cartesian,
                CartesianLocation = properties.VisionPlane,
                Config = properties.Configuration
            });

        }

        /// <summary>
        /// Adds the place-side entries for the chosen place mode, then always adds the place
        /// profile. Static mode adds one world location. StaticPallet adds a pallet frame, a home
        /// location relative to that frame, and the taught pallet points.
        /// </summary>
        private void CreatePositionData(string gpoFileName, List<GplProjectData> list, ObjectFinderPlaceProperties properties)
        {
            // Only Static and StaticPallet add locations. Any other mode reaches the profile step
            // below with no place location added.
            switch (properties.Mode)
            {
                case ObjectFinderPlaceMode.Static:
                    LocationData locationData = new LocationData(gpoFileName)
                    {
                        Name = properties.PositionName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = properties.Position,
                        Config = properties.Configuration
                    };

                    list.Add(locationData);

                    // Only the static location, the pallet frame and the pallet home location are
                    // passed to AddToScene. The taught origin, X, Y and Z points are added to the
                    // data list only.
                    AddToScene(locationData);

                    break;
                case ObjectFinderPlaceMode.StaticPallet:
                    string palletName = properties.PalletProperties.PalletName;
                    // These start as null so the compiler treats them as assigned. Each of the
                    // three listed pallet modes then fills them through the out parameters.
                    GplVector origin = null, x = null, y = null;

                    switch (properties.PalletProperties.Mode)
                    {
                        // A one-axis pallet derives its frame from the origin and X points only,
                        // so the taught Y point is not used.
                        case PalletMode.OriginX:
                            PalletTeachProcess.Calculate1DPallet(
                                properties.PalletProperties.OriginPosition, properties.PalletProperties.XPosition,
                                out origin, out x, out y);
                            break;
                        // XY and XYZ pallets share the same frame calculation from origin, X and
                        // Y. The Z point does not enter the frame; it is used only for the layer
                        // pitch below.
                        case PalletMode.OriginXY:
                        case PalletMode.OriginXYZ:
                            PalletTeachProcess.Calculate2DPallet(
                                properties.PalletProperties.OriginPosition,
                                properties.PalletProperties.XPosition, properties.PalletProperties.YPosition,
                                out origin, out x, out y);
                            break;
                    }

                    // The pallet frame is built from the computed origin and the two axis vectors.
                    // The home location below is expressed relative to this frame.
                    GplTransform frameTransform = new GplTransform(origin, x, y);

                    FrameData frameData = new FrameData(gpoFileName)
                    {
                        Name = palletName,
                        Offset = frameTransform,
                        FrameType = FrameType.PalletFrame
                    };

                    list.Add(frameData);

                    // The slot counts and pitches are assigned after the frame has been added to
                    // the list and passed to AddToScene.
                    AddToScene(frameData);

                    // Rows use the X point and X slot count, columns use Y, and layers use Z. Each
                    // pitch comes from CalculateSpacing with the origin, that axis end point and
                    // its slot count, and is narrowed to float. Lower modes leave the higher-axis
                    // fields untouched.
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

                    // Derives the standard teach-point names from the pallet name. All five are
                    // used here, and the place steps in the run state derive the same home name
                    // again from the same pallet name.
                    PalletTeachProcess.GetFrameLocationNames(palletName, out string homeName, out string originName, out string xName, out string yName, out string zName);

                    // The origin is re-expressed in pallet-frame terms by composing the negated
                    // frame transform with the taught origin. It is stored with RefFrame set to
                    // the frame name, and the place statements target it by name.
                    GplTransform trns = -frameTransform * properties.PalletProperties.OriginPosition;
                    LocationData homeData = new LocationData(gpoFileName)
                    {
                        Name = homeName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = trns,
                        Config = properties.Configuration,
                        RefFrame = frameData.Name
                    };

                    list.Add(homeData);

                    AddToScene(homeData);

                    // The taught origin and X points are kept as plain world locations with no
                    // reference frame, so they can be re-taught alongside the frame.
                    LocationData originData = new LocationData(gpoFileName)
                    {
                        Name = originName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = properties.PalletProperties.OriginPosition,
                        Config = properties.Configuration,
                    };
                    list.Add(originData);

                    LocationData xData = new LocationData(gpoFileName)
                    {
                        Name = xName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = properties.PalletProperties.XPosition,
                        Config = properties.Configuration
                    };
                    list.Add(xData);

                    // The Y point is stored only for modes that used it to build the frame, and
                    // the Z point only for OriginXYZ, where it sets the layer pitch.
                    if (properties.PalletProperties.Mode == PalletMode.OriginXY ||
                        properties.PalletProperties.Mode == PalletMode.OriginXYZ)
                    {
                        LocationData yData = new LocationData(gpoFileName)
                        {
                            Name = yName,
                            Type = LocationType.Cartesian,
                            CartesianLocation = properties.PalletProperties.YPosition,
                            Config = properties.Configuration
                        };
                        list.Add(yData);
                    }

                    if (properties.PalletProperties.Mode == PalletMode.OriginXYZ)
                    {
                        LocationData zData = new LocationData(gpoFileName)
                        {
                            Name = zName,
                            Type = LocationType.Cartesian,
                            CartesianLocation = properties.PalletProperties.ZPosition,
                            Config = properties.Configuration
                        };
                        list.Add(zData);
                    }

                    break;
            }

            // Profile.
            ProfileData profileData = new ProfileData(gpoFileName)
            {
                Name = properties.ProfileName
            };
            // The profile is added for every place mode, including ones the switch above does not
            // handle, so the place statement's Profile link always names an existing profile.
            list.Add(profileData);
        }
        /// <summary>
        /// Adds a comment, a RegisterTemplate statement and a second comment, in that order. The
        /// base class's initial-state statements are then added after these.
        /// </summary>
        protected override void UpdateInitialState(Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state)
        {
            ObjectFinderPickProperties properties = Settings.PickProperties;

            // Comment
            StatementInstance statement = statementRegistry.CreateStatement<CommentStatement>();
            statement.SetInputArgument("Text", "Define the template that will be picked");

            state.AddStatement(statement);

            // Register the template.
            statement = statementRegistry.CreateStatement<RegisterTemplateStatement>();
            // TemplateName links to the vision model name, which is also written as template1name
            // on both finder tools in CreateObjectFinderTool. PickOffset links to the offset
            // location created in CreatePositionData.
            statement.SetInputArgument("TemplateName", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionTemplateLink>(properties.VisionProperties.ModelName));
            statement.SetInputArgument("PickOffset", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(properties.OffsetName));
            // The gripper's servo close position is registered with the template, taken from the
            // shared gripper settings rather than from the pick settings.
            statement.SetInputArgument("GripperClosePosition", Settings.GripperProperties.ServoClosePosition);
            statement.SetInputArgument("TemplateIdentifier", 1000);

            state.AddStatement(statement);

            // Comment
            statement = statementRegistry.CreateStatement<CommentStatement>();

            // This second comment statement is added with no Text argument set.
            state.AddStatement(statement);

            // The base class is called last, so its initial statements come after the template
            // registration.
            base.UpdateInitialState(state);
        }

        /// <summary>
        /// Emits a fixed structure: move to the picture position, Locate, then a For loop over the
        /// result count. Inside the loop come GetTemplateLocation and an If on WasFound; inside the
        /// If come Pick, a place branch and its pallet indexing. Two End statements close the If
        /// and then the For. Changing the order of these additions changes how the statements nest.
        /// </summary>
        protected override void UpdateRunState(Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state)
        {
            ObjectFinderPickProperties properties = Settings.PickProperties;

            // Move for picture.
            StatementInstance statement = statementRegistry.CreateStatement<MoveStatement>();
            statement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(properties.VisionProperties.PicturePositionName));
            statement.SetInputArgument("Profile", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplProfileLink>(properties.VisionProperties.PictureProfileName));
            statement.SetInputArgument("Mode", MoveMode.Move);
            statement.SetInputArgument("WaitMotionDone", true);

            // The move waits for motion to finish before Locate is added next, so the picture is
            // taken from the picture position.
            state.AddStatement(statement);

            // Find the template.
            StatementInstance locateStatement = statementRegistry.CreateStatement<LocateStatement>();
            locateStatement.SetInputArgument("Process", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionProcessLink>(properties.VisionProperties.VisionProcessName));
            locateStatement.SetInputArgument("SettlingTime", properties.VisionProperties.SettlingTime);

            // Locate is added once, before the loop, so each cycle runs one search and the loop
            // then walks its results.
            state.AddStatement(locateStatement);

            // Iterate for the found parts.
            StatementInstance forStatement = statementRegistry.CreateStatement<ForStatement>();

            // The loop count is not a constant. It is an output-argument reference to Locate's
            // ResultCount, so it is resolved from the search result when the sequence runs.
            var locateCount = locateStatement.CreateOutputArgumentReference("ResultCount");
            forStatement.SetInputArgument("Count", locateCount);
            state.AddStatement(forStatement);

            // Fetch the results.
            statement = statementRegistry.CreateStatement<GetTemplateLocationStatement>();
            statement.SetInputArgument("CameraNumber", properties.VisionProperties.CameraNumber);
            // The picking surface is the vision-plane location created in CreatePositionData. Both
            // the main and the refinement process and tool are linked here, so both must exist in
            // the vision project that UpdateVision builds.
            statement.SetInputArgument("PickingSurfaceLocation", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(properties.VisionPlaneName));
            statement.SetInputArgument("Process", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionProcessLink>(properties.VisionProperties.VisionProcessName));
            statement.SetInputArgument("RefinementProcess", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionProcessLink>(properties.VisionProperties.VisionRefinementProcessName));
            statement.SetInputArgument("Tool", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionToolLink>(properties.VisionProperties.ObjectFinderToolName));
            statement.SetInputArgument("RefinementTool", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.VisionToolLink>(properties.VisionProperties.ObjectFinderRefinementToolName));
            statement.SetInputArgument("Profile", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplProfileLink>(properties.VisionProperties.PictureProfileName));
            statement.SetInputArgument("SettlingTime", properties.VisionProperties.SettlingTime);
            // Location links to the pick location saved as identity in the project data. The Pick
            // statement below links the same name.
            statement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(properties.PositionName));
            statement.SetInputArgument("MinimumHogScore", 50.0);
            var resultArgument = forStatement.CreateOutputArgumentReference("Iterator");
            // ResultIndex is bound to the For loop's Iterator, so each pass of the loop fetches
            // the result for that iteration.
            statement.SetInputArgument("ResultIndex", resultArgument);

            state.AddStatement(statement);

            // If object was found.
            StatementInstance ifStatement = statementRegistry.CreateStatement<IfStatement>();

            // The condition compares GetTemplateLocation's WasFound output with the constant True.
            // It writes into Expressions[0], so it relies on a newly constructed
            // ConditionalCollection already holding a first expression.
            var foundArgument = statement.CreateOutputArgumentReference("WasFound");
            ConditionalCollection conditions = new ConditionalCollection(languageService, logService);
            conditions.Expressions[0].Item1 = new ConditionalItemOutputArgument(languageService, logService) { Reference = foundArgument };
            conditions.Expressions[0].Comparison = ConditionalComparison.Equal;
            conditions.Expressions[0].Item2 = new ConditionalItemConstant(languageService, logService) { Constant = ConditionalConstant.True };

            ifStatement.SetInputArgument("Condition", conditions);

            state.AddStatement(ifStatement);

            // Move above pick position.
            statement = statementRegistry.CreateStatement<PickStatement>();
            statement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(properties.PositionName));
            statement.SetInputArgument("Profile", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplProfileLink>(properties.ProfileName));
            statement.SetInputArgument("Height", properties.ApproachHeight);
            // The pick always approaches along world Z at ApproachHeight. The place approach is
            // chosen separately from the place settings.
            statement.SetInputArgument("ApproachMode", MoveApproachMode.WorldZ);

            state.AddStatement(statement);

            ObjectFinderPlaceProperties placeProperties = Settings.PlaceProperties;
            // Vertical carriers use a place with separate tool Z and world Z approach distances;
            // everything else uses a plain place along world or tool Z.
            if (placeProperties.ApproachProperties.IsVerticalCarrier)
            {
                UpdateRunState_CarrierPlace(state, placeProperties);
            }
            else
            {
                UpdateRunState_Place(state, placeProperties);
            }

            // End if.
            StatementInstance endStatement = statementRegistry.CreateStatement<EndStatement>();

            // This first End closes the If. The next one closes the For, so the place branch and
            // pallet indexing stay inside both.
            state.AddStatement(endStatement);

            // End for.
            endStatement = statementRegistry.CreateStatement<EndStatement>();

            state.AddStatement(endStatement);

        }

        /// <summary>
        /// Adds a place step that approaches along world or tool Z as IsWorldApproach says; the
        /// target depends on the place mode.
        /// </summary>
        private void UpdateRunState_Place(Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state, ObjectFinderPlaceProperties settings)
        {
            StatementInstance placeStatement = statementRegistry.CreateStatement<PlaceStatement>();
            placeStatement.SetInputArgument("Profile", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplProfileLink>(settings.ProfileName));
            placeStatement.SetInputArgument("Height", settings.ApproachProperties.ApproachHeight);
            placeStatement.SetInputArgument("ApproachMode", settings.ApproachProperties.IsWorldApproach ? MoveApproachMode.WorldZ : MoveApproachMode.ToolZ);

            state.AddStatement(placeStatement);

            switch (settings.Mode)
            {
                case ObjectFinderPlaceMode.Static:
                    placeStatement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(settings.PositionName));
                    break;
                case ObjectFinderPlaceMode.StaticPallet:
                    string palletName = settings.PalletProperties.PalletName;
                    // Only the home name is needed here, so the other four derived names are
                    // discarded. It must match the home location created in the place overload of
                    // CreatePositionData.
                    PalletTeachProcess.GetFrameLocationNames(palletName, out string homeName, out _, out _, out _, out _);

                    placeStatement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(homeName));

                    // The pallet index statement with mode NextIndex is added right after the
                    // place statement, inside the If, so it runs only on cycles where a part was
                    // found.
                    StatementInstance palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
                    palletIndexStatement.SetInputArgument("Pallet", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplPalletLink>(palletName));
                    palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

                    state.AddStatement(palletIndexStatement);
                    break;
            }
        }

        /// <summary>
        /// Mirrors UpdateRunState_Place but uses CarrierPlace with separate tool-Z and world-Z
        /// approach distances. The mode handling is repeated here, so any change to place targets
        /// has to be made in both methods.
        /// </summary>
        private void UpdateRunState_CarrierPlace(Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state, ObjectFinderPlaceProperties settings)
        {
            StatementInstance carrierPlaceStatement = statementRegistry.CreateStatement<CarrierPlaceStatement>();
            carrierPlaceStatement.SetInputArgument("Profile", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplProfileLink>(settings.ProfileName));
            carrierPlaceStatement.SetInputArgument("ToolZDistance", settings.ApproachProperties.CarrierToolApproachHeight);
            carrierPlaceStatement.SetInputArgument("WorldZDistance", settings.ApproachProperties.CarrierWorldApproachHeight);

            state.AddStatement(carrierPlaceStatement);

            switch (settings.Mode)
            {
                case ObjectFinderPlaceMode.Static:
                    carrierPlaceStatement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(settings.PositionName));
                    break;
                case ObjectFinderPlaceMode.StaticPallet:
                    string palletName = settings.PalletProperties.PalletName;
                    PalletTeachProcess.GetFrameLocationNames(palletName, out string homeName, out _, out _, out _, out _);

                    carrierPlaceStatement.SetInputArgument("Location", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(homeName));

                    StatementInstance palletIndexStatement = statementRegistry.CreateStatement<PalletIndexStatement>();
                    palletIndexStatement.SetInputArgument("Pallet", this.CreateLinkableType<Ralvenia.Common.Code.DataTypes.Gpl.GplPalletLink>(palletName));
                    palletIndexStatement.SetInputArgument("Mode", PalletIndexMode.NextIndex);

                    state.AddStatement(palletIndexStatement);
                    break;
            }
        }

        /// <summary>
        /// Saves and clears whatever project is active, builds the pick-side tools and processes,
        /// then saves the result under the configured project name. Clearing first means the new
        /// tools are not mixed into the previously active project.
        /// </summary>
        protected override void UpdateVision()
        {
            visionProjectClientHelper.SaveAndClearActiveProject();

            UpdateVision(Settings.PickProperties);

            visionProjectClientHelper.SaveProject(Settings.ProjectProperties.ProjectName);
        }

        /// <summary>
        /// Tools are created before the processes that name them: the acquisition tool first,
        /// because all three processes reference it. Only pick properties are used, since the place
        /// side has no vision.
        /// </summary>
        private void UpdateVision(ObjectFinderPickProperties properties)
        {
            // Acquire tool.
            CreateAcquireTool(properties);

            // Pattern match tool.
            CreateObjectFinderTool(properties);

            // Pattern match process.
            CreateObjectFinderProcess(properties);

            // Fiducial tool.
            CreateFiducialTool(properties);

            // Fiducial process.
            CreateFiducialLocationProcess(properties);
        }

        /// <summary>
        /// Camera settings are written as tool properties under string keys, after the tool exists
        /// on the chosen camera.
        /// </summary>
        private void CreateAcquireTool(ObjectFinderPickProperties properties)
        {
            int cameraNumber = properties.VisionProperties.CameraNumber;
            string toolName = properties.VisionProperties.AcquireToolName;

            visionProjectClientHelper.CreateAcquisitionTool(cameraNumber, toolName);
            visionProjectClientHelper.SetToolProperty(toolName, "brightness", properties.VisionProperties.Brightness);
            visionProjectClientHelper.SetToolProperty(toolName, "exposure", properties.VisionProperties.Exposure);
            visionProjectClientHelper.SetToolProperty(toolName, "gain", properties.VisionProperties.Gain);
            visionProjectClientHelper.SetToolProperty(toolName, "contrast", properties.VisionProperties.Contrast);
        }

        /// <summary>
        /// Creates two finder tools on the same camera, a main one and a refinement one. Both get
        /// the same model name as template1name, which is the name RegisterTemplate links as
        /// TemplateName.
        /// </summary>
        private void CreateObjectFinderTool(ObjectFinderPickProperties properties)
        {
            int cameraNumber = properties.VisionProperties.CameraNumber;
            string toolName = properties.VisionProperties.ObjectFinderToolName;

            visionProjectClientHelper.CreateObjectFinderTool(cameraNumber, toolName);
            visionProjectClientHelper.SetToolProperty(toolName, "template1name", properties.VisionProperties.ModelName);

            toolName = properties.VisionProperties.ObjectFinderRefinementToolName;

            visionProjectClientHelper.CreateObjectFinderTool(cameraNumber, toolName);
            visionProjectClientHelper.SetToolProperty(toolName, "template1name", properties.VisionProperties.ModelName);
        }

        /// <summary>
        /// Creates two processes. Each pairs the shared acquisition tool with one finder tool.
        /// Locate uses the main process, and GetTemplateLocation links both the main and the
        /// refinement process.
        /// </summary>
        private void CreateObjectFinderProcess(ObjectFinderPickProperties properties)
        {
            string processName = properties.VisionProperties.VisionProcessName;

            visionProjectClientHelper.CreateProcess(processName, properties.VisionProperties.AcquireToolName, properties.VisionProperties.ObjectFinderToolName);

            processName = properties.VisionProperties.VisionRefinementProcessName;
            visionProjectClientHelper.CreateProcess(processName, properties.VisionProperties.AcquireToolName, properties.VisionProperties.ObjectFinderRefinementToolName);
        }

        private void CreateFiducialTool(ObjectFinderPickProperties properties)
        {
            int cameraNumber = properties.VisionProperties.CameraNumber;
            string toolName = properties.VisionProperties.FiducialToolName;

            visionProjectClientHelper.CreateFiducialLocatorTool(cameraNumber, toolName);
            // The fiducial type enum is sent as its member name via ToString, so renaming an enum
            // member changes the string sent to the vision engine.
            visionProjectClientHelper.SetToolProperty(toolName, "dictionaryconfiguration", properties.VisionProperties.FiducialType.ToString());
        }

        /// <summary>
        /// Pairs the shared acquisition tool with the fiducial tool. None of the statements
        /// generated in this class link the fiducial process name.
        /// </summary>
        private void CreateFiducialLocationProcess(ObjectFinderPickProperties properties)
        {
            string processName = properties.VisionProperties.FiducialProcessName;

            visionProjectClientHelper.CreateProcess(processName, properties.VisionProperties.AcquireToolName, properties.VisionProperties.FiducialToolName);
        }
    }
}
