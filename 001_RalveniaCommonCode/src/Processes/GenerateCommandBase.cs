/*
 * Builds a new project from sample settings as a background command: it creates an empty named
 * project, adds a GPO data file, a sequence file and a scene file, fills them, saves the project
 * and marks the owning process complete. OnExecute fixes the order of these steps. The private
 * steps share the project and file fields that GenerateProject sets, so they only work after it
 * has run. Subclasses add GPO data, run-state statements and vision setup through virtual hooks,
 * while the initial state, error state and safe, dump and gripper data come from the settings.
 * Each data-manager file is referenced before it is edited and dereferenced afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.General;
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes
{
	public abstract class GenerateCommandBase<T> : BackgroundCommandBase where T : ApplicationSampleSettingsBase
	{
		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly IStatementRegistry statementRegistry;
		private readonly IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator;
		private readonly ApplicationSampleProcessBase<T> process;

		private readonly JogControlManager jogControlManager;
		private readonly ProjectManager projectManager;
		private readonly GpoDataManager gpoDataManager;
		private readonly SequenceDataManager sequenceDataManager;
		private readonly VisualDisplayDataManager visualDisplayDataManager;

		/// <summary>
		/// Set by GenerateProject and read by the later steps and by AddToScene; they stay null
		/// until OnExecute reaches GenerateProject.
		/// </summary>
		private GplProject project;
		private GplFile gpoFile;
		private GplFile sequenceFile;
		private GplFile sceneFile;

		private ProfileData profileData;

		protected T Settings { get; private set; }

		public GenerateCommandBase(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator, ApplicationSampleProcessBase<T> process, JogControlManager jogControlManager, ProjectManager projectManager, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager, VisualDisplayDataManager visualDisplayDataManager, T settings) : base(logService)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.statementRegistry = statementRegistry;
			this.applicationSampleProjectFileGenerator = applicationSampleProjectFileGenerator;
			this.process = process;
			this.jogControlManager = jogControlManager;
			this.projectManager = projectManager;
			this.gpoDataManager = gpoDataManager;
			this.sequenceDataManager = sequenceDataManager;
			this.visualDisplayDataManager = visualDisplayDataManager;
			Settings = settings;
		}

		/// <summary>
		/// Runs only when the settings are configured, a destination repository exists, and no
		/// project there already has the same name, compared ignoring case. For example,
		/// ProjectName "Demo" with an existing "demo" makes string.Compare return 0, so Any is true
		/// and the command cannot execute.
		/// </summary>
		protected override bool OnCanExecute()
		{
			string projectName = Settings.ProjectProperties.ProjectName;
			ProjectRepository destination = Settings.ProjectProperties.Destination;
			return Settings.IsConfigured && destination != null && destination.Projects.Any(p => string.Compare(p.Name, projectName, true) == 0) == false;
		}

		/// <summary>
		/// Hook for subclass data, appended after the initial-position entries in UpdateGpoData.
		/// The base returns an empty array, so only the built-in entries are written.
		/// </summary>
		protected virtual GplProjectData[] CreateGpoData(string gpoFileName)
		{
			return Array.Empty<GplProjectData>();
		}

		/// <summary>
		/// Links a location held in the GPO file into the scene by referencing the scene file,
		/// adding the link, saving and dereferencing. Each call therefore writes the scene file
		/// once, and the call needs project, gpoFile and sceneFile to be set first.
		/// </summary>
		protected void AddToScene(LocationData locationData)
		{
			var location = new VisualProjectDataLinkLocation();
			location.Project = project;
			location.File = gpoFile;
			location.LocationData = locationData;

			visualDisplayDataManager.ReferenceFile(project, sceneFile);
			visualDisplayDataManager.AddProjectDataLink(project, sceneFile, new VisualProjectDataLinkBase[] { location });
			visualDisplayDataManager.SaveFile(project, sceneFile);
			visualDisplayDataManager.DereferenceFile(project, sceneFile);
		}

		/// <summary>
		/// Frame counterpart of the location overload, with the same reference, add, save and
		/// dereference sequence on the scene file.
		/// </summary>
		protected void AddToScene(FrameData frameData)
		{
			var location = new VisualProjectDataLinkFrame();
			location.Project = project;
			location.File = gpoFile;
			location.FrameData = frameData;

			visualDisplayDataManager.ReferenceFile(project, sceneFile);
			visualDisplayDataManager.AddProjectDataLink(project, sceneFile, new VisualProjectDataLinkBase[] { location });
			visualDisplayDataManager.SaveFile(project, sceneFile);
			visualDisplayDataManager.DereferenceFile(project, sceneFile);
		}

		/// <summary>
		/// Fills the first sequence state in this order: initialize control, retract Z, move to the
		/// safe location, a comment, define the gripper, then open the gripper, with a move to the
		/// dump location first and back to safe when enabled. The location and profile links are
		/// made by name, so they must match the entries that CreateInitialPositionGpoData writes.
		/// </summary>
		protected virtual void UpdateInitialState(ISequenceState state)
		{
			InitialPositionProperties initialPositionProperties = Settings.InitialPositionProperties;
			GripperProperties gripperProperties = Settings.GripperProperties;

			StatementInstance initializeControlStatement = statementRegistry.CreateStatement<InitializeControlStatement>();
			state.AddStatement(initializeControlStatement);

			StatementInstance retractZStatement = statementRegistry.CreateStatement<RetractZStatement>();
			// With OnlyIfBelow, the retract targets the safe position's Z height with the safe
			// profile.
			retractZStatement.SetInputArgument("Mode", RetractZMode.OnlyIfBelow);
			retractZStatement.SetInputArgument("Z", initialPositionProperties.SafePosition.Z);
			retractZStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(initialPositionProperties.SafeProfileName));
			state.AddStatement(retractZStatement);

			StatementInstance moveToSafeStatement = statementRegistry.CreateStatement<MoveStatement>();
			moveToSafeStatement.SetInputArgument("Mode", MoveMode.Move);
			moveToSafeStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(initialPositionProperties.SafePositionName));
			moveToSafeStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(initialPositionProperties.SafeProfileName));
			state.AddStatement(moveToSafeStatement);

			StatementInstance commentStatement = statementRegistry.CreateStatement<CommentStatement>();
			state.AddStatement(commentStatement);

			// Setup gripper
			StatementInstance defineGripperStatement = statementRegistry.CreateStatement<DefineGripperStatement>();
			defineGripperStatement.SetInputArgument("OpenDwell", gripperProperties.OpenDwell);
			defineGripperStatement.SetInputArgument("CloseDwell", gripperProperties.CloseDwell);
			// Gripper types other than DigitalIO and Servo get only the two dwell values and no
			// GripperType argument.
			switch (gripperProperties.Configuration)
			{
				case GripperType.DigitalIO:
					defineGripperStatement.SetInputArgument("GripperType", GripperType.DigitalIO);
					defineGripperStatement.SetInputArgument("OpenOutputSignal", gripperProperties.OpenOutputSignal);
					defineGripperStatement.SetInputArgument("CloseOutputSignal", gripperProperties.CloseOutputSignal);
					defineGripperStatement.SetInputArgument("OpenInputSignal", gripperProperties.OpenInputSignals);
					defineGripperStatement.SetInputArgument("CloseInputSignal", gripperProperties.CloseInputSignals);
					defineGripperStatement.SetInputArgument("Timeout", gripperProperties.Timeout);
					break;
				case GripperType.Servo:
					defineGripperStatement.SetInputArgument("GripperType", GripperType.Servo);
					defineGripperStatement.SetInputArgument("JointNumber", gripperProperties.JointNumber);
					defineGripperStatement.SetInputArgument("OpenPosition", gripperProperties.ServoOpenPosition);
					defineGripperStatement.SetInputArgument("ClosePosition", gripperProperties.ServoClosePosition);
					defineGripperStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(gripperProperties.ProfileName));
					defineGripperStatement.SetInputArgument("UseForce", gripperProperties.UseForce);
					break;
			}
			state.AddStatement(defineGripperStatement);

			StatementInstance moveToDumpStatement;
			StatementInstance openGripperStatement;
			StatementInstance moveToSafe2Statement;
			// With a dump position, the gripper opens at the dump location and the robot then
			// returns to the safe location. Without one, it opens wherever the safe move left it.
			if (initialPositionProperties.UseDumpPosition)
			{
				moveToDumpStatement = statementRegistry.CreateStatement<MoveStatement>();
				moveToDumpStatement.SetInputArgument("Mode", MoveMode.Move);
				moveToDumpStatement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(initialPositionProperties.DumpPositionName));
				moveToDumpStatement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(initialPositionProperties.DumpProfileName));
				state.AddStatement(moveToDumpStatement);
				openGripperStatement = statementRegistry.CreateStatement<GripperStatement>();
				openGripperStatement.SetInputArgument("Mode", GripperMode.Open);
				state.AddStatement(openGripperStatement);
				moveToSafe2Statement = statementRegistry.CreateStatement<MoveStatement>();
				moveToSafe2Statement.SetInputArgument("Mode", MoveMode.Move);
				moveToSafe2Statement.SetInputArgument("Location", CreateLinkableType<GplLocationLink>(initialPositionProperties.SafePositionName));
				moveToSafe2Statement.SetInputArgument("Profile", CreateLinkableType<GplProfileLink>(initialPositionProperties.SafeProfileName));
				state.AddStatement(moveToSafe2Statement);
			}
			else
			{
				openGripperStatement = statementRegistry.CreateStatement<GripperStatement>();
				openGripperStatement.SetInputArgument("Mode", GripperMode.Open);
				state.AddStatement(openGripperStatement);
			}
		}

		/// <summary>
		/// Hook for the state reached by the initial state's success transition; the base adds
		/// nothing.
		/// </summary>
		protected virtual void UpdateRunState(ISequenceState state)
		{

		}

		/// <summary>
		/// Hook called after the project is saved and before the process is marked complete; the
		/// base does nothing.
		/// </summary>
		protected virtual void UpdateVision()
		{

		}

		/// <summary>
		/// Activator.CreateInstance needs T to have a public constructor taking the language and
		/// log services, and throws MissingMethodException otherwise. This method's T shadows the
		/// class's settings type parameter.
		/// </summary>
		protected T CreateLinkableType<T>(string name) where T : LinkableType
		{
			T linkableType = (T)Activator.CreateInstance(typeof(T), languageService, logService);
			linkableType.Name = name;
			return linkableType;
		}

		/// <summary>
		/// The order matters: the files must exist before GPO data and the sequence are written,
		/// and both must be written before the save. IsComplete is set only when every earlier step
		/// returns without throwing.
		/// </summary>
		protected override void OnExecute()
		{
			LockJoints();

			GenerateProject();

			UpdateGpoData();

			UpdateSequence();

			SaveProject();

			UpdateVision();

			process.IsComplete = true;
		}

		/// <summary>
		/// Switches jogging to computer control before the project is built.
		/// </summary>
		private void LockJoints()
		{
			jogControlManager.SetComputerControl();
		}

		private void GenerateProject()
		{
			string projectName = Settings.ProjectProperties.ProjectName;
			ProjectRepository destination = Settings.ProjectProperties.Destination;
			projectManager.CreateNewProject(destination, projectName);
			// Project manager operations run in the background, so each one is followed by a wait
			// for IsBackgroundExecuting to turn false before the next call.
			Wait(() => projectManager.IsBackgroundExecuting == false, 10000);
			project = destination.Projects.FirstOrDefault(p => string.Compare(p.Name, projectName, true) == 0);
			// ToArray takes a snapshot, so deleting files does not change the collection being
			// enumerated. Every file the new project was created with is removed.
			foreach (GplFile projectFile in project.Files.ToArray())
			{
				projectManager.DeleteProjectFile(project, projectFile);
				Wait(() => projectManager.IsBackgroundExecuting == false, 10000);
			}

			AddGpoFile(project);

			AddSequenceFile(project);

			AddVisualDisplayFile(project);

			// The generated sequence file becomes the project's entry point, using its base name.
			project.EntryPoint = sequenceFile.BaseName;
		}

		private void AddGpoFile(GplProject project)
		{
			string gpoFileName = "GModule.gpo";
			applicationSampleProjectFileGenerator.GenerateFile(gpoFileName, GplFileType.Gpo, out string[] files);
			AddFiles(project, files);
			// The file is found by kind in the project rather than by the generated name.
			gpoFile = this.project.Files.FirstOrDefault(f => f.Kind == GplFileType.Gpo);
		}

		private void AddSequenceFile(GplProject project)
		{
			string sequenceFileName = "sequence.flow";
			applicationSampleProjectFileGenerator.GenerateFile(sequenceFileName, GplFileType.Sequence, out string[] files);
			AddFiles(project, files);
			sequenceFile = this.project.Files.FirstOrDefault(f => f.Kind == GplFileType.Sequence);
		}

		private void AddVisualDisplayFile(GplProject project)
		{
			string visualDisplayFileName = "Project.scene";
			applicationSampleProjectFileGenerator.GenerateFile(visualDisplayFileName, GplFileType.VisualDisplayScene, out string[] files);
			AddFiles(project, files);
			sceneFile = this.project.Files.FirstOrDefault(f => f.Kind == GplFileType.VisualDisplayScene);
		}

		/// <summary>
		/// Each generated file is added to the project, the add is waited on, and the generated
		/// file is then deleted from disk.
		/// </summary>
		private void AddFiles(GplProject project, string[] files)
		{
			foreach (string file in files)
			{
				projectManager.AddProjectFile(project, file);
				Wait(() => projectManager.IsBackgroundExecuting == false, 10000);
				FileUtils.DeleteFile(file);
			}
		}

		private void UpdateGpoData()
		{
			// The finally block dereferences the GPO file even when building or saving the data
			// throws.
			try
			{
				gpoDataManager.ReferenceFile(project, gpoFile);
				GplProjectData[] initialPositionGpoData;
				initialPositionGpoData = CreateInitialPositionGpoData(gpoFile.Name);

				GplProjectData[] gpoData = CreateGpoData(gpoFile.Name);

				List<GplProjectData> allGpoData = new List<GplProjectData>();
				// Initial-position entries go first, then the subclass's entries, all in one
				// AddData call.
				allGpoData.AddRange(initialPositionGpoData);
				allGpoData.AddRange(gpoData);

				gpoDataManager.AddData(project, gpoFile, allGpoData);
				gpoDataManager.SaveFile(project, gpoFile);
			}
			finally
			{
				gpoDataManager.DereferenceFile(project, gpoFile);
			}
		}

		/// <summary>
		/// Builds the safe location and profile, the optional dump location and profile, and the
		/// gripper profile, and adds each location to the scene. With UseDumpPosition false this
		/// returns 3 entries; with it true it returns 5.
		/// </summary>
		private GplProjectData[] CreateInitialPositionGpoData(string gpoFileName)
		{
			List<GplProjectData> gpoData = new List<GplProjectData>();
			InitialPositionProperties initialPositionProperties = Settings.InitialPositionProperties;
			LocationData safePositionData = new LocationData(gpoFileName)
			{
				Name = initialPositionProperties.SafePositionName,
				Type = LocationType.Cartesian,
				CartesianLocation = initialPositionProperties.SafePosition,
				Config = initialPositionProperties.SafeConfiguration
			};
			gpoData.Add(safePositionData);
			AddToScene(safePositionData);
			ProfileData safeProfileData = new ProfileData(gpoFileName) { Name = initialPositionProperties.SafeProfileName };
			gpoData.Add(safeProfileData);
			if (initialPositionProperties.UseDumpPosition)
			{
				LocationData dumpPositionData = new LocationData(gpoFileName)
				{
					Name = initialPositionProperties.DumpPositionName,
					Type = LocationType.Cartesian,
					CartesianLocation = initialPositionProperties.DumpPosition,
					Config = initialPositionProperties.DumpConfiguration
				};
				gpoData.Add(dumpPositionData);
				AddToScene(dumpPositionData);
				ProfileData dumpProfileData = new ProfileData(gpoFileName) { Name = initialPositionProperties.DumpProfileName };
				gpoData.Add(dumpProfileData);
			}

			// The gripper profile entry is added for every gripper configuration, not only Servo.
			ProfileData gripperProfileData = new ProfileData(gpoFileName) { Name = Settings.GripperProperties.ProfileName };
			gpoData.Add(gripperProfileData);
			return gpoData.ToArray();
		}

		private void UpdateSequence()
		{
			try
			{
				sequenceDataManager.ReferenceFile(project, sequenceFile);
				IEnumerable<ISequenceState> states = sequenceDataManager.GetSequence(project, sequenceFile).States;
				// The first state is treated as the initial state; Enumerable.First throws
				// InvalidOperationException if the sequence has no states.
				ISequenceState initialState = states.First();
				UpdateInitialState(initialState);

				// The run and error states are found through the initial state's success and error
				// transitions, not by position in the list.
				ISequenceState runState = initialState.SuccessTransition.Target;
				UpdateRunState(runState);

				ISequenceState errorState = initialState.ErrorTransition.Target;
				UpdateErrorState(errorState);

				// Project-level resources are updated and the code is generated only after all
				// three states have their statements, and then the file is saved.
				sequenceDataManager.UpdateProjectLevelResources(project, sequenceFile);
				sequenceDataManager.GenerateAndUpdate(project, sequenceFile);
				sequenceDataManager.SaveFile(project, sequenceFile);
			}
			finally
			{
				sequenceDataManager.DereferenceFile(project, sequenceFile);
			}
		}

		/// <summary>
		/// Adds a single ReportErrorStatement in Default mode that allows a retry.
		/// </summary>
		private void UpdateErrorState(ISequenceState state)
		{
			{
				StatementInstance errorStatement = statementRegistry.CreateStatement<ReportErrorStatement>();
				errorStatement.SetInputArgument("Mode", ErrorReportingMode.Default);
				errorStatement.SetInputArgument("AllowRetry", true);
				state.AddStatement(errorStatement);
			}
		}

		/// <summary>
		/// Saves the whole project and waits for the background save to finish before OnExecute
		/// continues.
		/// </summary>
		private void SaveProject()
		{
			projectManager.SaveProject(project);
			Wait(() => projectManager.IsBackgroundExecuting == false, 10000);
		}
	}
}
