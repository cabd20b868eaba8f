/*
 * Builds the robot program data for a sample application that has one pick side and one place
 * side, each with its own mode, and in the dual stereo modes also measures a frame with vision.
 * CreateGpoData turns each side's settings into locations, profiles and frames, including pallet
 * frames and their taught points. UpdateRunState adds the sequence statements for each side:
 * optional vision refinement, then a pick or place, then a pallet index step where a pallet is
 * used. UpdateVision rebuilds the vision project through a shared helper, adding acquisition and
 * fiducial tools and a process for each dual stereo side. All three read the same Settings from
 * the base class, so names such as frame, profile, pallet and position names must agree across
 * them.
 */
namespace Ralvenia.Common.Code.Processes.DualStereo
{
    using System.Collections.Generic;
    using Ralvenia.Common.Code.Processes.Common;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Code.Statements.Standard.Conditionals;
    using Ralvenia.Common.Code.Statements.Standard.General;
    using Ralvenia.Common.Code.Statements.Standard.Motion;
    using Ralvenia.Common.Code.Statements.Standard.Vision;
    using Ralvenia.Common.Code.DataTypes.Conditions;
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
    using Ralvenia.Common.Code.DataTypes.Sequence.States;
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

    /// <summary>
    /// Dual Stereo Application Sample generate GPL adapter for all configurations.
    /// </summary>
    public class DualStereoGenerateCommand : GenerateCommandBase<DualStereoApplicationSampleSettings>
    {
        /// <summary>
        /// Used only to build the conditional items of the IF statement that guards vision
        /// refinement in pallet dual stereo mode.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        /// <summary>
        /// Every statement added to the run state in this class is created through this registry.
        /// </summary>
        private readonly IStatementRegistry statementRegistry;
        private readonly IVisionEngineClientService visionEngineClientService;
        /// <summary>
        /// Wraps the vision engine client. Every vision project change in UpdateVision and its tool
        /// and process helpers goes through this one instance, so the project it holds as active is
        /// state shared across those calls.
        /// </summary>
        private readonly VisionProjectClientHelper visionProjectClientHelper;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DualStereoGenerateCommand"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="visionEngineClientService">The vision engine client service.</param>
        /// <param name="applicationSampleProjectFileGenerator">The application sample project file generator.</param>
        /// <param name="applicationSampleProcess">The application sample process.</param>
        /// <param name="jogControlManager">The jog control manager.</param>
        /// <param name="projectManager">The project manager.</param>
        /// <param name="gpoDataManager">The GPO data manager.</param>
        /// <param name="sequenceDataManager">The sequence data manager.</param>
        /// <param name="visualDisplayDataManager">The visual display data manager.</param>
        /// <param name="settings">The settings.</param>
        public DualStereoGenerateCommand(
            ILanguageService languageService,
            ILogService logService,
            IStatementRegistry statementRegistry,
            IVisionEngineClientService visionEngineClientService,
            IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator,
            DualStereoApplicationSampleProcess applicationSampleProcess,
            JogControlManager jogControlManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager,
            DualStereoApplicationSampleSettings settings)
            : base(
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

            // Created once per command, so the project cleared at the start of UpdateVision is the
            // same one the later tool, process and save calls work on.
            this.visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }

        #endregion

        /// <summary>
        /// Creates the GPO data.
        /// </summary>
        /// <param name="gpoFileName">The GPO file name.</param>
        /// <returns>The GPO data.</returns>
        protected override GplProjectData[] CreateGpoData(string gpoFileName)
        {
            // One list collects the entries for both sides. Entries are appended in creation
            // order, so all pick-side data comes before place-side data in the returned array.
            List<GplProjectData> list = new List<GplProjectData>();

            // The pick side goes first and then the place side, each through the same method. Both
            // sides write into the same list, so they need distinct position, frame, profile and
            // pallet names.
            this.CreatePositionData(gpoFileName, list, this.Settings.PickProperties);
            this.CreatePositionData(gpoFileName, list, this.Settings.PlaceProperties);
            return list.ToArray();
        }

        /// <summary>
        /// Creates the position data.
        /// </summary>
        /// <param name="gpoFileName">The GPO file name.</param>
        /// <param name="list">The list of data.</param>
        /// <param name="properties">The configuration properties.</param>
        private void CreatePositionData(string gpoFileName, List<GplProjectData> list, DualStereoProperties properties)
        {
            // Create Vision Acquisition Location.
            if (properties.Mode == DualStereoMode.StaticDualStereo ||
                properties.Mode == DualStereoMode.StaticPalletDualStereo)
            {
                // Only the two dual stereo modes need the picture position, its profile and the
                // measured frame. The picture location has no RefFrame, so it stays in world
                // coordinates, because the camera has to reach it before the frame has been
                // measured.
                LocationData location = new LocationData(gpoFileName)
                {
                    Name = properties.VisionProperties.PicturePositionName,
                    Type = LocationType.Cartesian,
                    CartesianLocation = properties.VisionProperties.PicturePosition,
                    Config = properties.Configuration,
                };

                list.Add(location);

                // Create Vision Acquisition Profile.
                ProfileData profile = new ProfileData(gpoFileName)
                {
                    Name = properties.VisionProperties.PictureProfileName
                };

                list.Add(profile);

                // This reference frame starts at the configured FramePosition. Its name is the one
                // the GetStereoLocation statement links to and the one used as RefFrame for the
                // dual stereo location or pallet frame below.
                FrameData frameData = new FrameData(gpoFileName)
                {
                    Name = properties.FrameName,
                    FrameType = FrameType.RefFrame,
                    Offset = properties.FramePosition,
                };

                list.Add(frameData);
            }
            
            // Each of the four listed modes goes to exactly one branch. A mode value outside them
            // adds nothing here, so only the profile at the end of the method is created.
            switch (properties.Mode)
            {
                case DualStereoMode.Static:
                case DualStereoMode.StaticDualStereo:

                    // Example: in Static mode the stored location is Position unchanged. In
                    // StaticDualStereo it is Position premultiplied by the negated FramePosition,
                    // and the location gets RefFrame = FrameName, so the value is held relative to
                    // the frame that vision measures, not to world.
                    GplTransform locPosition = properties.Mode == DualStereoMode.Static ? 
                        properties.Position :
                        -properties.FramePosition * properties.Position;

                    // An empty RefFrame in Static mode leaves the location in world coordinates.
                    string refFrame = properties.Mode == DualStereoMode.Static ? 
                        string.Empty :
                        properties.FrameName;

                    // Create location.
                    LocationData locationData = new LocationData(gpoFileName)
                    {
                        Name = properties.PositionName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = locPosition,
                        Config = properties.Configuration,
                        RefFrame = refFrame
                    };

                    list.Add(locationData);
                    // Only the main target location is added to the scene here. The picture
                    // location above and the pallet teach points further down are not.
                    this.AddToScene(locationData);
                    break;

                case DualStereoMode.StaticPallet:
                case DualStereoMode.StaticPalletDualStereo:

                    // Create pallet.
                    string frameRefFrame = string.Empty;
                    // Origin and X are always needed. A null Y or Z point falls back to Identity,
                    // so the frame conversion and spacing calls below still get a value when
                    // OriginX or OriginXY mode leaves those points unset.
                    GplTransform originPosition = properties.PalletProperties.OriginPosition;
                    GplTransform xPosition = properties.PalletProperties.XPosition;
                    GplTransform yPosition = properties.PalletProperties.YPosition ?? GplTransform.Identity;
                    GplTransform zPosition = properties.PalletProperties.ZPosition ?? GplTransform.Identity;

                    // In pallet dual stereo mode all four taught points are premultiplied by the
                    // negated frame transform, and the pallet frame gets FrameName as its
                    // RefFrame. The pallet then moves with the measured frame. In StaticPallet
                    // mode the points stay in world coordinates and RefFrame stays empty.
                    if (properties.Mode == DualStereoMode.StaticPalletDualStereo)
                    {
                        frameRefFrame = properties.FrameName;
                        GplTransform frameInvert = -properties.FramePosition;
                        originPosition = frameInvert * originPosition;
                        xPosition = frameInvert * xPosition;
                        yPosition = frameInvert * yPosition;
                        zPosition = frameInvert * zPosition;
                    }

                    string palletName = properties.PalletProperties.PalletName;
                    // These vectors stay null unless the pallet mode switch below sets them.
                    GplVector palletOrigin = null;
                    GplVector palletX = null;
                    GplVector palletY = null;

                    // OriginX builds the frame from the origin and the X point alone. OriginXY and
                    // OriginXYZ both build the frame from origin, X and Y points, and the Z point
                    // only sets the layer pitch. Any other pallet mode leaves the vectors null.
                    switch (properties.PalletProperties.Mode)
                    {
                        case PalletMode.OriginX:
                            PalletTeachProcess.Calculate1DPallet(originPosition, xPosition, out palletOrigin, out palletX, out palletY);
                            break;

                        case PalletMode.OriginXY:
                        case PalletMode.OriginXYZ:
                            PalletTeachProcess.Calculate2DPallet(originPosition, xPosition, yPosition, out palletOrigin, out palletX, out palletY);
                            break;
                    }

                    // The three vectors from the pallet calculation make up the pallet
                    // frame's transform. It is expressed in the same coordinates as the points it
                    // came from, world or measured frame.
                    var origin = new GplTransform(palletOrigin, palletX, palletY);

                    // The pallet frame's offset is the transform built from the computed origin
                    // and axis vectors. Its name is the pallet name that PalletStatus and
                    // PalletIndex statements link to in the run state.
                    FrameData frameData = new FrameData(gpoFileName)
                    {
                        Name = palletName,
                        Offset = origin,
                        FrameType = FrameType.PalletFrame,
                        RefFrame = frameRefFrame,
                    };

                    list.Add(frameData);
                    // The frame is added to the list and the scene before its pallet counts and
                    // pitches are filled in below. Those fields are set on this same frameData
                    // variable.
                    this.AddToScene(frameData);

                    // Each pitch is the spacing from the origin point to the taught point for that
                    // axis, given the slot count, and uses the frame-converted positions. Example:
                    // OriginXY with 4 X slots and 3 Y slots gives PalletMaxRows 4 and
                    // PalletMaxColumns 3, and leaves the layer count and pitch unset.
                    switch (properties.PalletProperties.Mode)
                    {
                        case PalletMode.OriginX:
                            frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
                            frameData.PalletPitchRow =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    xPosition,
                                    properties.PalletProperties.XNumberOfSlots);

                            break;

                        case PalletMode.OriginXY:
                            frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
                            frameData.PalletPitchRow =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    xPosition,
                                    properties.PalletProperties.XNumberOfSlots);
                            frameData.PalletMaxColumns = properties.PalletProperties.YNumberOfSlots;
                            frameData.PalletPitchColumn =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    yPosition,
                                    properties.PalletProperties.YNumberOfSlots);

                            break;

                        // Only OriginXYZ uses the Z point, here for the layer count and pitch.
                        case PalletMode.OriginXYZ:
                            frameData.PalletMaxRows = properties.PalletProperties.XNumberOfSlots;
                            frameData.PalletPitchRow =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    xPosition,
                                    properties.PalletProperties.XNumberOfSlots);
                            frameData.PalletMaxColumns = properties.PalletProperties.YNumberOfSlots;
                            frameData.PalletPitchColumn =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    yPosition,
                                    properties.PalletProperties.YNumberOfSlots);
                            frameData.PalletMaxLayers = properties.PalletProperties.ZNumberOfSlots;
                            frameData.PalletPitchLayer =
                                (float)PalletTeachProcess.CalculateSpacing(
                                    originPosition,
                                    zPosition,
                                    properties.PalletProperties.ZNumberOfSlots);

                            break;
                    }

                    string pName, p1Name, p2Name, p3Name, p4Name;
                    // Derives every location name from the pallet name. pName is the location the
                    // pick and place statements target, and p1Name to p4Name hold the taught
                    // origin, X, Y and Z points.
                    PalletTeachProcess.GetFrameLocationNames(palletName, out pName, out p1Name, out p2Name, out p3Name, out p4Name);

                    // Create the location.
                    var palletFrameInvert = -origin;
                    // Maps the origin point through the negated pallet frame transform. Stored
                    // with the pallet frame as RefFrame, the home location is therefore expressed
                    // in the pallet's own coordinates.
                    var measured2D = palletFrameInvert * originPosition;
                    LocationData homeLocationData = new LocationData(gpoFileName)
                    {
                        Name = pName,
                        Type = LocationType.Cartesian,
                        CartesianLocation = measured2D,
                        Config = properties.Configuration,
                        RefFrame = frameData.Name
                    };

                    list.Add(homeLocationData);
                    this.AddToScene(homeLocationData);

                    // The teach points store the raw PalletProperties values, not the
                    // frame-converted ones used above, and have no RefFrame, so they are kept as
                    // they were taught.
                    LocationData originLocationData = new LocationData(gpoFileName)
                    {
                        Name = p1Name,
                        Type = LocationType.Cartesian,
                        CartesianLocation = properties.PalletProperties.OriginPosition,
                        Config = properties.Configuration
                    };

                    list.Add(originLocationData);

                    LocationData xLocationData = new LocationData(gpoFileName)
                    {
                        Name = p2Name,
                        Type = LocationType.Cartesian,
                        CartesianLocation = properties.PalletProperties.XPosition,
                        Config = properties.Configuration
                    };

                    list.Add(xLocationData);

                    // The Y point is stored only in OriginXY and OriginXYZ modes, and the Z point
                    // only in OriginXYZ below. These are the modes that actually use those points.
                    if (properties.PalletProperties.Mode == PalletMode.OriginXY ||
                        properties.PalletProperties.Mode == PalletMode.OriginXYZ)
                    {
                        LocationData yLocationData = new LocationData(gpoFileName)
                        {
                            Name = p3Name,
                            Type = LocationType.Cartesian,
                            CartesianLocation = properties.PalletProperties.YPosition,
                            Config = properties.Configuration
                        };

                        list.Add(yLocationData);
                    }

                    if (properties.PalletProperties.Mode == PalletMode.OriginXYZ)
                    {
                        LocationData zLocationData = new LocationData(gpoFileName)
                        {
                            Name = p4Name,
                            Type = LocationType.Cartesian,
                            CartesianLocation = properties.PalletProperties.ZPosition,
                            Config = properties.Configuration
                        };

                        list.Add(zLocationData);
                    }

                    break;
            }

            // Create profile.
            ProfileData profileData = new ProfileData(gpoFileName)
            {
                Name = properties.ProfileName
            };

            // Every mode ends with this side's motion profile, which the Pick, Place, CarrierPick
            // or CarrierPlace statement links to by ProfileName.
            list.Add(profileData);
        }

        /// <summary>
        /// Updates the run state.
        /// </summary>
        /// <param name="state">The state.</param>
        protected override void UpdateRunState(ISequenceState state)
        {
            // The pick side's statements are added first, then the place side's. Each side chooses
            // the carrier variant or the plain variant independently through IsVerticalCarrier.
            DualStereoProperties pickProperties = this.Settings.PickProperties;
            if (pickProperties.ApproachProperties.IsVerticalCarrier)
            {
                this.UpdateRunState_CarrierPickPlace(state, true, pickProperties);
            }
            else
            {
                this.UpdateRunState_PickPlace(state, true, pickProperties);
            }

            DualStereoProperties placeProperties = this.Settings.PlaceProperties;
            if (placeProperties.ApproachProperties.IsVerticalCarrier)
            {
                this.UpdateRunState_CarrierPickPlace(state, false, placeProperties);
            }
            else
            {
                this.UpdateRunState_PickPlace(state, false, placeProperties);
            }
        }

        /// <summary>
        /// Updates the run state for pick and place.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="isPick">Whether or not this is a pick event.</param>
        /// <param name="settings">The settings.</param>
        private void UpdateRunState_PickPlace(ISequenceState state, bool isPick, DualStereoProperties settings)
        {
            // Any vision refinement statements are added before the pick or place, so in dual
            // stereo modes the frame is measured before the motion that depends on it.
            this.AddVisionRefinementStatements(state, settings);
                
            if (isPick)
            {
                StatementInstance statement = this.statementRegistry.CreateStatement<PickStatement>();
                // Arguments are set by string name, so each name has to match an argument of the
                // created statement type.
                statement.SetInputArgument("Profile", this.CreateLinkableType<GplProfileLink>(settings.ProfileName));
                statement.SetInputArgument("Height", settings.ApproachProperties.ApproachHeight);
                // IsWorldApproach picks a world Z approach, otherwise the approach is along tool
                // Z.
                MoveApproachMode approachMode = settings.ApproachProperties.IsWorldApproach ? MoveApproachMode.WorldZ : MoveApproachMode.ToolZ;
                statement.SetInputArgument("ApproachMode", approachMode);
                // The statement is added before its Location argument is set in the switch below.
                // That order only decides its position in the sequence: it comes ahead of the
                // PalletIndex statement.
                state.AddStatement(statement);
                // Static modes target the single named location. Pallet modes target the pallet's
                // home location pName and then append a PalletIndex NextIndex statement, so the
                // index steps forward after each pick.
                switch (settings.Mode)
                {
                    case DualStereoMode.Static:
                    case DualStereoMode.StaticDualStereo:
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(settings.PositionName));
                        break;

                    case DualStereoMode.StaticPallet:
                    case DualStereoMode.StaticPalletDualStereo:
                        string palletName = settings.PalletProperties.PalletName;
                        string pName, p1Name, p2Name, p3Name, p4Name;
                        PalletTeachProcess.GetFrameLocationNames(palletName, out pName, out p1Name, out p2Name, out p3Name, out p4Name);
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(pName));

                        // Linking by pallet name ties this index step to the pallet frame created
                        // in CreatePositionData under the same name.
                        var statementIndex = this.statementRegistry.CreateStatement<PalletIndexStatement>();
                        statementIndex.SetInputArgument("Pallet", this.CreateLinkableType<GplPalletLink>(palletName));
                        statementIndex.SetInputArgument("Mode", PalletIndexMode.NextIndex);
                        state.AddStatement(statementIndex);
                        break;
                }
            }
            else
            {
                // The place branch repeats the pick branch with a PlaceStatement, including the
                // same location choice and the pallet index step after it.
                StatementInstance statement = this.statementRegistry.CreateStatement<PlaceStatement>();
                statement.SetInputArgument("Profile", this.CreateLinkableType<GplProfileLink>(settings.ProfileName));
                statement.SetInputArgument("Height", settings.ApproachProperties.ApproachHeight);
                MoveApproachMode approachMode = settings.ApproachProperties.IsWorldApproach ? MoveApproachMode.WorldZ : MoveApproachMode.ToolZ;
                statement.SetInputArgument("ApproachMode", approachMode);
                state.AddStatement(statement);
                switch (settings.Mode)
                {
                    case DualStereoMode.Static:
                    case DualStereoMode.StaticDualStereo:
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(settings.PositionName));
                        break;

                    case DualStereoMode.StaticPallet:
                    case DualStereoMode.StaticPalletDualStereo:
                        string palletName = settings.PalletProperties.PalletName;
                        string pName, p1Name, p2Name, p3Name, p4Name;
                        PalletTeachProcess.GetFrameLocationNames(palletName, out pName, out p1Name, out p2Name, out p3Name, out p4Name);
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(pName));

                        var statementIndex = this.statementRegistry.CreateStatement<PalletIndexStatement>();
                        statementIndex.SetInputArgument("Pallet", this.CreateLinkableType<GplPalletLink>(palletName));
                        statementIndex.SetInputArgument("Mode", PalletIndexMode.NextIndex);
                        state.AddStatement(statementIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the run state for carrier pick and place.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="isPick">Whether or not this is a pick event.</param>
        /// <param name="settings">The settings.</param>
        private void UpdateRunState_CarrierPickPlace(ISequenceState state, bool isPick, DualStereoProperties settings)
        {
            this.AddVisionRefinementStatements(state, settings);

            if (isPick)
            {
                // Carrier statements take separate tool Z and world Z approach distances instead
                // of the Height and ApproachMode arguments used by the plain pick.
                StatementInstance statement = this.statementRegistry.CreateStatement<CarrierPickStatement>();
                statement.SetInputArgument("Profile", this.CreateLinkableType<GplProfileLink>(settings.ProfileName));
                statement.SetInputArgument("ToolZDistance", settings.ApproachProperties.CarrierToolApproachHeight);
                statement.SetInputArgument("WorldZDistance", settings.ApproachProperties.CarrierWorldApproachHeight);
                state.AddStatement(statement);

                switch (settings.Mode)
                {
                    case DualStereoMode.Static:
                    case DualStereoMode.StaticDualStereo:
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(settings.PositionName));
                        break;

                    case DualStereoMode.StaticPallet:
                    case DualStereoMode.StaticPalletDualStereo:
                        string palletName = settings.PalletProperties.PalletName;
                        string pName, p1Name, p2Name, p3Name, p4Name;
                        PalletTeachProcess.GetFrameLocationNames(palletName, out pName, out p1Name, out p2Name, out p3Name, out p4Name);
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(pName));

                        var statementIndex = this.statementRegistry.CreateStatement<PalletIndexStatement>();
                        statementIndex.SetInputArgument("Pallet", this.CreateLinkableType<GplPalletLink>(palletName));
                        statementIndex.SetInputArgument("Mode", PalletIndexMode.NextIndex);
                        state.AddStatement(statementIndex);
                        break;
                }
            }
            else
            {
                // The carrier place mirrors the carrier pick, with the same location choice and
                // the pallet index step appended after it.
                StatementInstance statement = this.statementRegistry.CreateStatement<CarrierPlaceStatement>();
                statement.SetInputArgument("Profile", this.CreateLinkableType<GplProfileLink>(settings.ProfileName));
                statement.SetInputArgument("ToolZDistance", settings.ApproachProperties.CarrierToolApproachHeight);
                statement.SetInputArgument("WorldZDistance", settings.ApproachProperties.CarrierWorldApproachHeight);
                state.AddStatement(statement);

                switch (settings.Mode)
                {
                    case DualStereoMode.Static:
                    case DualStereoMode.StaticDualStereo:
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(settings.PositionName));
                        break;

                    case DualStereoMode.StaticPallet:
                    case DualStereoMode.StaticPalletDualStereo:
                        string palletName = settings.PalletProperties.PalletName;
                        string pName, p1Name, p2Name, p3Name, p4Name;
                        PalletTeachProcess.GetFrameLocationNames(palletName, out pName, out p1Name, out p2Name, out p3Name, out p4Name);
                        statement.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(pName));

                        var statementIndex = this.statementRegistry.CreateStatement<PalletIndexStatement>();
                        statementIndex.SetInputArgument("Pallet", this.CreateLinkableType<GplPalletLink>(palletName));
                        statementIndex.SetInputArgument("Mode", PalletIndexMode.NextIndex);
                        state.AddStatement(statementIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the vision refinement statements if necessary.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="settings">The settings.</param>
        private void AddVisionRefinementStatements(ISequenceState state, DualStereoProperties settings)
        {
            // Static, StaticPallet and any unlisted mode return here, so no vision statements are
            // added for them.
            if (settings.Mode != DualStereoMode.StaticDualStereo &&
                settings.Mode != DualStereoMode.StaticPalletDualStereo)
            {
                return;
            }

            // In pallet dual stereo mode a PalletStatus statement is added first, then an IF that
            // uses its AtPalletBeginnning output against a True constant. The move, delay and
            // vision statements that follow sit inside that IF until the End statement added at
            // the bottom of this method.
            if (settings.Mode == DualStereoMode.StaticPalletDualStereo)
            {
                // Create pallet status statement.
                var palletStatement = this.statementRegistry.CreateStatement<PalletStatusStatement>();
                palletStatement.SetInputArgument("Pallet", this.CreateLinkableType<GplPalletLink>(settings.PalletProperties.PalletName));
                state.AddStatement(palletStatement);

                // Create IF statement checking AtPalletBeginning.
                var ifStatement = this.statementRegistry.CreateStatement<IfStatement>();
                // The reference names the pallet status output by name, output identifier and
                // owning statement identifier. The string passed to FindOutputArgument has to
                // match that statement's output name exactly as spelled here.
                var argIn = new ConditionalItemOutputArgument(this.languageService, this.logService)
                {
                    Reference = new OutputArgumentReference(
                        "AtPalletBeginnning",
                        palletStatement.FindOutputArgument("AtPalletBeginnning").Identifier,
                        palletStatement.Identifier)
                };

                var argOut = new ConditionalItemConstant(this.languageService, this.logService)
                {
                    Constant = ConditionalConstant.True
                };

                // Writes into the first expression of a newly created collection, so this relies
                // on the collection starting with at least one expression entry.
                var condition = new ConditionalCollection(this.languageService, this.logService);
                condition.Expressions[0].Item1 = argIn;
                condition.Expressions[0].Comparison = ConditionalComparison.LessThanOrEqual;
                condition.Expressions[0].Item2 = argOut;
                ifStatement.SetInputArgument("Condition", condition);

                state.AddStatement(ifStatement);
            }

            // Move to vision position
            var move = this.statementRegistry.CreateStatement<MoveStatement>();
            // The picture position and its profile are the location and profile created for this
            // side in CreatePositionData. WaitMotionDone is set, so the following statements come
            // after the motion completes.
            move.SetInputArgument("Location", this.CreateLinkableType<GplLocationLink>(settings.VisionProperties.PicturePositionName));
            move.SetInputArgument("Profile", this.CreateLinkableType<GplProfileLink>(settings.VisionProperties.PictureProfileName));
            move.SetInputArgument("Mode", MoveMode.Move);
            move.SetInputArgument("WaitMotionDone", true);
            state.AddStatement(move);

            // Add delay statement.
            var delay = this.statementRegistry.CreateStatement<DelayStatement>();
            // A fixed Time value of 500 separates reaching the picture position from the vision
            // request.
            delay.SetInputArgument("Time", 500);
            state.AddStatement(delay);

            // Add vision GetLocation statement.
            var vision = this.statementRegistry.CreateStatement<GetStereoLocationStatement>();
            // The stereo location uses two fiducials, identified by the two ArUco numbers and
            // their distance, through the process and fiducial tool that UpdateVision creates
            // under the same names. The Frame argument links to FrameName, the frame the dual
            // stereo location or pallet frame is referenced to.
            vision.SetInputArgument("LocationMode", VisionLocationMode.FrameNoOffset);
            vision.SetInputArgument("FiducialMode", FiducialMode.Double);
            vision.SetInputArgument("CameraNumber", settings.VisionProperties.CameraNumber);
            vision.SetInputArgument("Process", this.CreateLinkableType<VisionProcessLink>(settings.VisionProperties.VisionProcessName));
            vision.SetInputArgument("Tool", this.CreateLinkableType<VisionToolLink>(settings.VisionProperties.FiducialToolName));
            vision.SetInputArgument("Aruco1", settings.VisionProperties.Aruco1Number);
            vision.SetInputArgument("Aruco2", settings.VisionProperties.Aruco2Number);
            vision.SetInputArgument("DualStereoOrientation", settings.VisionProperties.DualStereoOrientation);
            vision.SetInputArgument("DistanceBetweenArucos", settings.VisionProperties.DistanceBetweenArucos);
            vision.SetInputArgument("SettlingTime", settings.VisionProperties.SettlingTime);
            vision.SetInputArgument("WristAxis", settings.VisionProperties.WristAxis);
            vision.SetInputArgument("Frame", this.CreateLinkableType<GplFrameLink>(settings.FrameName));
            state.AddStatement(vision);

            if (settings.Mode == DualStereoMode.StaticPalletDualStereo)
            {
                // Create END IF statement.
                var ifEndStatement = this.statementRegistry.CreateStatement<EndStatement>();
                // Closes the IF opened above. It is added only in the same mode that added the IF,
                // so the pair always matches.
                state.AddStatement(ifEndStatement);
            }
        }

        /// <summary>
        /// Updates the vision state.
        /// </summary>
        protected override void UpdateVision()
        {
            // Save last active project and clear current project.
            this.visionProjectClientHelper.SaveAndClearActiveProject();

            // Create all vision data.
            this.UpdateVision(this.Settings.PickProperties);
            // Both sides are written into the one project cleared at the start, and the project is
            // saved under the configured project name only after both have been added.
            this.UpdateVision(this.Settings.PlaceProperties);
            this.visionProjectClientHelper.SaveProject(this.Settings.ProjectProperties.ProjectName);
        }

        /// <summary>
        /// Updates the vision.
        /// </summary>
        /// <param name="properties">The properties.</param>
        private void UpdateVision(DualStereoProperties properties)
        {
            // Static and StaticPallet sides use no vision, so they add no tools or process. A
            // project in which both sides are static is still cleared and saved, just with no
            // tools.
            if (properties.Mode == DualStereoMode.Static ||
                properties.Mode == DualStereoMode.StaticPallet)
            {
                return;
            }

            // The tools come first because the process created last lists them by name.
            this.CreateAcquireTool(properties);
            this.CreateFiducialTool(properties);
            this.CreateFiducialLocationProcess(properties);
        }

        /// <summary>
        /// Creates the acquire tool.
        /// </summary>
        /// <param name="properties">The properties.</param>
        private void CreateAcquireTool(DualStereoProperties properties)
        {
            // The acquisition tool is tied to the configured camera number. Its image settings are
            // then applied by string property key, one call for each setting.
            int cameraNumber = properties.VisionProperties.CameraNumber;
            string acquireToolName = properties.VisionProperties.AcquireToolName;
            this.visionProjectClientHelper.CreateAcquisitionTool(cameraNumber, acquireToolName);

            // Set acquire tool properties.
            this.visionProjectClientHelper.SetToolProperty(acquireToolName, "brightness", properties.VisionProperties.Brightness);
            this.visionProjectClientHelper.SetToolProperty(acquireToolName, "exposure", properties.VisionProperties.Exposure);
            this.visionProjectClientHelper.SetToolProperty(acquireToolName, "gain", properties.VisionProperties.Gain);
            this.visionProjectClientHelper.SetToolProperty(acquireToolName, "contrast", properties.VisionProperties.Contrast);
        }

        /// <summary>
        /// Creates the fiducial tool.
        /// </summary>
        /// <param name="properties">The properties.</param>
        private void CreateFiducialTool(DualStereoProperties properties)
        {
            int cameraNumber = properties.VisionProperties.CameraNumber;
            string fiducialToolName = properties.VisionProperties.FiducialToolName;
            // The fiducial tool gets the same camera number. The fiducial type's enum name is used
            // as the dictionaryconfiguration value, so the enum member names must be values the
            // vision engine accepts.
            this.visionProjectClientHelper.CreateFiducialLocatorTool(cameraNumber, fiducialToolName);

            // Set fiducial tool properties.
            this.visionProjectClientHelper.SetToolProperty(fiducialToolName, "dictionaryconfiguration", properties.VisionProperties.FiducialType.ToString());
        }

        /// <summary>
        /// Creates the fiducial location process.
        /// </summary>
        /// <param name="properties">The properties.</param>
        private void CreateFiducialLocationProcess(DualStereoProperties properties)
        {
            string fiducialProcessName = properties.VisionProperties.VisionProcessName;
            // The process lists the acquisition tool and then the fiducial tool, by the names used
            // when those tools were created. Its name is the one the GetStereoLocation statement
            // links to as its Process.
            this.visionProjectClientHelper.CreateProcess(
                fiducialProcessName,
                new string[]
                {
                        properties.VisionProperties.AcquireToolName,
                        properties.VisionProperties.FiducialToolName
                });
        }
    }
}
