/*
 * Drives an interactive text command console over an ITCSConnection. A typed line is matched by
 * its first word against built-in and custom command definitions, sent through SendCommand, and
 * its trimmed response, a command history and a bounded log of connection traffic are exposed as
 * bindable properties. Custom command definitions (*.custom) and macros (*.tcs) are files in the
 * cache directory; they are loaded in the constructor and rewritten when a loaded item raises
 * PropertyChanged. Macros are recorded through the MacroStart/Pause/Stop/Cancel state machine,
 * which captures each command sent while Recording. Connection work runs inside actions handed to
 * BeginInvoke, and several changes to the command lists and history are made under SyncRoot.
 */
namespace Ralvenia.Common.Communication.Managers.TCS
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Ralvenia.Common.Communication.Controllers;
	using Ralvenia.Common.Communication.Protocols.TCS;
	using Ralvenia.Common.Communication.Util;
	using Ralvenia.Common.Core.Language;
	using Ralvenia.Common.Core.Logging;
	using Ralvenia.Common.Core.Util;

	public class TCSManager : ManagerControllerBase
	{
		#region Constants and Fields

		/// <summary>
		/// Size limit handed to the log buffer behind LogMessages; how the buffer trims itself is
		/// decided by BottomFillAutomaticStringBuffer.
		/// </summary>
		private const int MaxLength = 5000;

		/// <summary>
		/// Passed as the timeout on every SendCommand call made by this class.
		/// </summary>
		private const int DefaultCommandTimeout = int.MaxValue;

		/// <summary>
		/// A response whose trimmed text starts with this code counts as a rejected command, so
		/// CheckCustomCommands is not run for it.
		/// </summary>
		private const string UnknownCommand = "-2805";

		private readonly ILanguageService languageService;

		private readonly ILogService logService;

		private readonly BottomFillAutomaticStringBuffer buffer;

		private readonly object lockObject;

		private ITCSConnection connection;

		private string cacheDirectory;

		private string commandText;

		private string commandResponse;

		private TCSCommandDefinition commandMatch;

		private TCSMacro selectedMacro;

		private TCSMacroStatus macroStatus = TCSMacroStatus.Idle;

		/// <summary>
		/// Macro being built while MacroStatus is Recording or Paused, null when Idle: MacroStart
		/// creates it, MacroStop moves it into AllMacros, and MacroCancel drops it.
		/// </summary>
		private TCSMacro recordingMacro;

		private TCSCommandDefinition selectedCustomCommand;

		/// <summary>
		/// Set by Reset so that OnErrorDetected does not pass on errors while it is set; Connect,
		/// SendCommand and ExecuteMacro clear it.
		/// </summary>
		private bool wasAborted;

		#endregion

		#region Public Events

		/// <summary>
		/// Raised by CheckCustomCommands when an accepted command matches no built-in or custom
		/// definition; the arguments carry a new, unsaved definition padded with placeholder
		/// arguments.
		/// </summary>
		public event EventHandler<TCSNewCommandDetectedArgs> NewCommandDetected;

		#endregion

		#region Public Properties

		public bool IsCommunicating
		{
			get
			{
				// Reports false when no connection object exists, as well as when it is not
				// connected.
				return this.connection?.IsConnected ?? false;
			}
		}

		/// <summary>
		/// Sorted, distinct names of built-in and custom commands, rebuilt by
		/// InitializeTextCommandLinks.
		/// </summary>
		public ExtendedObservableCollection<string> AllTextCommands { get; private set; }

		public ExtendedObservableCollection<TCSCommandDefinition> AvailableCommands { get; private set; }

		public ExtendedObservableCollection<TCSCommandDefinition> CustomCommands { get; private set; }

		public ExtendedObservableCollection<string> CommandHistory { get; private set; }

		/// <summary>The lock held while the command lists change.</summary>
		public object SyncRoot
		{
			get
			{
				return this.lockObject;
			}
		}

		public TCSCommandDefinition SelectedCustomCommand
		{
			get
			{
				return this.selectedCustomCommand;
			}

			set
			{
				// Update values
				if (this.UpdateValue(value, ref this.selectedCustomCommand, nameof(this.SelectedCustomCommand)))
				{
					// Notify changes
					this.OnPropertyChanged(nameof(this.IsCustomCommandSelected));
				}
			}
		}

		public bool IsCustomCommandSelected
		{
			get
			{
				return this.SelectedCustomCommand != null;
			}
		}

		public string CommandText
		{
			get
			{
				return this.commandText;
			}

			set
			{
				// Update values
				if (this.UpdateValue(value, ref this.commandText, nameof(this.CommandText)))
				{
					// Update matching commands
					this.UpdateMatchingCommands();
				}
			}
		}

		public string CommandResponse
		{
			get
			{
				return this.commandResponse;
			}

			set
			{
				// Update value
				this.UpdateValue(value, ref this.commandResponse, nameof(this.CommandResponse));
			}
		}

		public bool IsCommandMatched
		{
			get
			{
				return this.CommandMatch != null;
			}
		}

		public TCSCommandDefinition CommandMatch
		{
			get
			{
				return this.commandMatch;
			}

			set
			{
				// Update value
				if (this.UpdateValue(value, ref this.commandMatch, nameof(this.CommandMatch)))
				{
					this.OnPropertyChanged(nameof(this.IsCommandMatched));
				}
			}
		}

		public string LogMessages
		{
			get
			{
				// Rebuilt from the buffer on each read; AddMessage and ClearBuffer raise the
				// change notification.
				return this.buffer.ToString();
			}
		}

		public TCSMacroStatus MacroStatus
		{
			get
			{
				return this.macroStatus;
			}

			private set
			{
				// HandleMacroStateChange runs only when UpdateValue reports that the status
				// actually changed.
				if (this.UpdateValue(value, ref this.macroStatus, nameof(this.MacroStatus)))
				{
					this.HandleMacroStateChange();
				}
			}
		}

		public ExtendedObservableCollection<TCSMacro> AllMacros { get; private set; }

		public TCSMacro SelectedMacro
		{
			get
			{
				return this.selectedMacro;
			}

			set
			{
				// Update values
				if (this.UpdateValue(value, ref this.selectedMacro, nameof(this.SelectedMacro)))
				{
					// Notify changes
					this.OnPropertyChanged(nameof(this.IsMacroSelected));
				}
			}
		}

		public bool IsMacroSelected
		{
			get
			{
				return this.SelectedMacro != null;
			}
		}

		#endregion

		#region Constructors and Destructors

		public TCSManager(ILanguageService languageService, ILogService logService, ControllerHelper controller, ITCSConnection connection, string cacheDirectory)
			: base(languageService, logService, controller, "ErrorLogManager"/* Always manage errors */, false)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.cacheDirectory = cacheDirectory;

			this.lockObject = new object();
			this.AllTextCommands = new ExtendedObservableCollection<string>();
			// The buffer is created before the connection handlers are attached, because each
			// handler appends to it through AddMessage.
			this.buffer = new BottomFillAutomaticStringBuffer(MaxLength);

			// Subscribe to connection events
			this.connection = connection;
			this.connection.StatusMessageReceived += this.Connection_StatusMessageReceived;
			this.connection.CommandSent += this.Connection_CommandSent;
			this.connection.CommandReceived += this.Connection_CommandReceived;

			// Create collections
			this.AvailableCommands = new ExtendedObservableCollection<TCSCommandDefinition>();
			this.CustomCommands = new ExtendedObservableCollection<TCSCommandDefinition>();
			this.AllMacros = new ExtendedObservableCollection<TCSMacro>();
			this.CommandHistory = new ExtendedObservableCollection<string>();

			// Create commands
			this.InitializeBuiltInCommands();
			// Custom commands must be loaded before InitializeTextCommandLinks merges the names.
			// Macros come last, since each macro line is resolved through MatchCommand against
			// both lists.
			this.InitializeCustomCommands();
			this.InitializeTextCommandLinks();
			this.InitializeMacros();
		}

		private void InitializeBuiltInCommands()
		{
			// The builder is given AvailableCommands, so each CreateCommand call registers a
			// built-in definition there in this order. MatchCommand returns the first prefix
			// match, so this order decides which definition a short prefix selects.
			var builder = new TCSCommandBuilder(this.languageService, this.logService, this.AvailableCommands);

			builder.CreateCommand("attach", "Attach", 1);
			builder.CreateCommand("base", "Base", 4);
			builder.CreateCommand("exit", "Exit", 0);
			builder.CreateCommand("home", "Home", 0);
			builder.CreateCommand("homeAll", "HomeAll", 0);
			builder.CreateCommand("hp", "HighPower", 2);
			builder.CreateCommand("mode", "Mode", 1);
			builder.CreateCommand("mspeed", "MonitorSpeed", 1);
			builder.CreateCommand("nop", "NoOperation", 0);
			builder.CreateCommand("payload", "Payload", 1);
			builder.CreateCommand("pc", "ParameterChange", 5);
			builder.CreateCommand("pd", "ParameterDisplay", 4);
			builder.CreateCommand("reset", "Reset", 1);
			builder.CreateCommand("selectRobot", "SelectRobot", 1);
			builder.CreateCommand("sig", "Signal", 2);
			builder.CreateCommand("sysState", "SystemState", 0);
			builder.CreateCommand("tool", "Tool", 6);
			builder.CreateCommand("version", "Version", 0);
			builder.CreateCommand("loc", "StationLocation", 1);
			builder.CreateCommand("locAngles", "StationAngles", 13);
			builder.CreateCommand("locXyz", "StationCartesianPosition", 7);
			builder.CreateCommand("locZClearance", "StationZClearance", 2);
			builder.CreateCommand("locConfig", "StationConfiguration", 2);
			builder.CreateCommand("DestC", "CartesianDestination", 1);
			builder.CreateCommand("DestJ", "JointDestination", 1);
			builder.CreateCommand("HereJ", "TeachJoint", 1);
			builder.CreateCommand("HereC", "TeachCartesian", 1);
			builder.CreateCommand("where", "Where", 0);
			builder.CreateCommand("wherec", "WhereCartesian", 0);
			builder.CreateCommand("wherej", "WhereJoint", 0);
			builder.CreateCommand("Speed", "ProfileSpeed", 2);
			builder.CreateCommand("Speed2", "ProfileSpeed2", 2);
			builder.CreateCommand("Accel", "ProfileAcceleration", 2);
			builder.CreateCommand("AccRamp", "ProfileAccelerationRamp", 2);
			builder.CreateCommand("Decel", "ProfileDeceleration", 2);
			builder.CreateCommand("DecRamp", "ProfileDecelerationRamp", 2);
			builder.CreateCommand("InRange", "ProfileInRange", 1);
			builder.CreateCommand("Straight", "ProfileStraight", 2);
			builder.CreateCommand("Profile", "Profile", 9);
			builder.CreateCommand("halt", "Halt", 0);
			builder.CreateCommand("Move", "StationMove", 2);
			builder.CreateCommand("moveAppro", "StationApproach", 2);
			builder.CreateCommand("moveExtraAxis", "MoveExtraAxis", 2);
			builder.CreateCommand("MoveOneAxis", "MoveOneAxis", 3);
			builder.CreateCommand("MoveC", "CartesianMove", 8);
			builder.CreateCommand("MoveJ", "JointMove", 13);
			builder.CreateCommand("releaseBrake", "ReleaseBrake", 1);
			builder.CreateCommand("setBrake", "SetBrake", 1);
			builder.CreateCommand("state", "State", 0);
			builder.CreateCommand("waitForEom", "WaitEndOfMotion", 0);
			builder.CreateCommand("zeroTorque", "ZeroTorque", 2);
			builder.CreateCommand("vprocess", "VisionProcess", 1);
			builder.CreateCommand("vresultInfo", "VisionResultInfo", 3);
			builder.CreateCommand("vresultInspect", "VisionResultInspect", 2);
			builder.CreateCommand("vresultLoc", "VisionResultLocation", 2);
			builder.CreateCommand("vtoolproperty", "VisionTooLProperty", 3);
			builder.CreateCommand("vresultInfoString", "VisionResultInfoString", 2);
			builder.CreateCommand("stereoLocate", "StereoLocate", 2);
			builder.CreateCommand("stereoParam", "StereoParam", 12);
			builder.CreateCommand("HeightDetect", "HeightDetect", 3);
			builder.CreateCommand("ChangeConfig", "ChangeConfig", 1);
			builder.CreateCommand("ChangeConfig2", "ChangeConfig2", 1);
			builder.CreateCommand("FreeMode", "FreeMode", 1);
			builder.CreateCommand("GraspData", "GraspData", 3);
			builder.CreateCommand("GripClosePos", "GripClosePos", 1);
			builder.CreateCommand("GripOpenPos", "GripOpenPos", 1);
			builder.CreateCommand("Gripper", "Gripper", 1);
			builder.CreateCommand("MoveRail", "MoveRail", 3);
			builder.CreateCommand("movetosafe", "MoveToSafe", 0);
			builder.CreateCommand("PalletIndex", "PalletIndex", 4);
			builder.CreateCommand("PalletOrigin", "PalletOrigin", 8);
			builder.CreateCommand("PalletX", "PalletX", 5);
			builder.CreateCommand("PalletY", "PalletY", 5);
			builder.CreateCommand("PalletZ", "PalletZ", 5);
			builder.CreateCommand("PickPlate", "PickPlate", 3);
			builder.CreateCommand("PlacePlate", "PlacePlate", 3);
			builder.CreateCommand("Rail", "Rail", 2);
			builder.CreateCommand("TeachPlate", "TeachPlate", 2);
			builder.CreateCommand("StationType", "StationType", 6);
			builder.CreateCommand("HomeAll_IfNoPlate", "HomeAll_IfNoPlate", 0);
			builder.CreateCommand("GraspPlate", "GraspPlate", 3);
			builder.CreateCommand("ReleasePlate", "ReleasePlate", 3);
			builder.CreateCommand("IsFullyClosed", "IsFullyClosed", 0);
			builder.CreateCommand("SetActiveGripper", "SetActiveGripper", 3);
			builder.CreateCommand("GetActiveGripper", "GetActiveGripper", 0);
			builder.CreateCommand("GetActiveGripper", "GetActiveGripper", 0);
		}

		private void InitializeCustomCommands()
		{
			// Load custom commands
			var customCommandFiles = Directory.EnumerateFiles(this.cacheDirectory, "*.custom");
			// Each *.custom file in the cache directory becomes one custom command, and a file
			// that fails to read or parse is logged and skipped so the rest still load. FileName
			// keeps only the file name, which SaveCommand and DeleteCommand later join with the
			// cache directory.
			foreach (var customCommandFile in customCommandFiles)
			{
				try
				{
					var text = File.ReadAllText(customCommandFile, Encoding.UTF8);
					var customCommand = TCSCommandDefinition.Deserialize(this.languageService, this.logService, text);
					customCommand.FileName = Path.GetFileName(customCommandFile);
					customCommand.PropertyChanged += this.Command_PropertyChanged;
					this.CustomCommands.Add(customCommand);
				}
				catch (Exception ex)
				{
					this.LogException(ex);
				}
			}
		}

		private void InitializeTextCommandLinks()
		{
			lock (this.lockObject)
			{
				// Update available commands
				var commandDefinitions = new List<TCSCommandDefinition>();
				commandDefinitions.AddRange(this.AvailableCommands);
				commandDefinitions.AddRange(this.CustomCommands);

				// A name present in both lists appears once, and the default string comparer sets
				// the order; for example, built-in home plus custom home and abc give abc, home.
				var allCommands = commandDefinitions
					.Select(c => c.Name)
					.Distinct()
					.OrderBy(n => n)
					.ToArray();

				this.AllTextCommands.Clear();
				this.AllTextCommands.AddRange(allCommands);
			}
		}

		private void InitializeMacros()
		{
			// Load predefined macros
			var macroFiles = Directory.EnumerateFiles(this.cacheDirectory, "*.tcs");
			// Follows the custom-command pattern: each *.tcs file is parsed with MatchCommand
			// resolving its lines, failures are logged and skipped, and every loaded macro is
			// re-saved whenever it raises PropertyChanged.
			foreach (var macroFile in macroFiles)
			{
				try
				{
					var macro = TCSMacro.Deserialize(File.ReadAllText(macroFile, Encoding.UTF8), this.MatchCommand);
					macro.FileName = Path.GetFileName(macroFile);
					macro.PropertyChanged += this.Macro_PropertyChanged;
					this.AllMacros.Add(macro);
				}
				catch (Exception ex)
				{
					this.LogException(ex);
				}
			}
		}

		protected override void OnEnable()
		{
			// Subscribe to events
			this.Controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			// Unsubscribe to events
			this.Controller.ConnectionStateChanged -= this.Controller_ConnectionStateChanged;

			// Disconnect failures are swallowed so that disabling still refreshes IsCommunicating
			// and reaches base.OnDisable after the controller event is unhooked.
			try
			{
				this.connection?.Disconnect();
			}
			catch
			{
			}

			this.OnPropertyChanged(nameof(this.IsCommunicating));

			base.OnDisable();
		}

		protected override void OnErrorDetected(Exception ex)
		{
			try
			{
				this.connection?.Disconnect();
			}
			catch
			{
			}

			this.OnPropertyChanged(nameof(this.IsCommunicating));

			// The connection is dropped and IsCommunicating refreshed for every error, but the
			// error reaches base.OnErrorDetected only while wasAborted is false, so errors
			// arriving after Reset are not reported.
			if (!this.wasAborted)
			{
				this.wasAborted = false;
				base.OnErrorDetected(ex);
			}
		}

		#endregion

		#region Public Methods

		public void Connect()
		{
			this.wasAborted = false;

			// Connecting and the IsCommunicating notification happen inside the action handed to
			// BeginInvoke, using the controller's Address as read when the action runs.
			void action()
			{
				this.connection.Connect(this.Controller.Address);
				this.OnPropertyChanged(nameof(this.IsCommunicating));
			}

			this.BeginInvoke(action);
		}

		public void Disconnect()
		{
			void action()
			{
				this.connection.Disconnect();
				this.OnPropertyChanged(nameof(this.IsCommunicating));
			}

			this.BeginInvoke(action);
		}

		public void SendCommand()
		{
			this.wasAborted = false;

			// The text is trimmed and captured before the action is queued, so the action works on
			// this snapshot even though it clears CommandText at its end.
			var commandText = this.CommandText.Trim();
			this.CommandResponse = string.Empty;

			void action()
			{
				// Sending connects on demand, so a command can be sent without calling Connect
				// first.
				if (!this.IsCommunicating)
				{
					this.connection.Connect(this.Controller.Address);
					this.OnPropertyChanged(nameof(this.IsCommunicating));
				}

				// Check if needs to record the command
				if (this.macroStatus == TCSMacroStatus.Recording && this.recordingMacro != null)
				{
					var instruction = new TCSMacroInstruction(commandText, this.MatchCommand);
					this.recordingMacro.Commands.Add(instruction);
				}

				// Send command
				var response = this.connection.SendCommand(commandText + Environment.NewLine, DefaultCommandTimeout);

				// Only a non-empty response that does not start with UnknownCommand counts as
				// accepted, and only then may the command be learned as a custom one.
				if (!string.IsNullOrEmpty(response) && !response.Trim().StartsWith(UnknownCommand))
				{
					this.CheckCustomCommands(commandText);
				}

				lock (this.lockObject)
				{
					this.AddToHistory(commandText);
				}

				// Clearing CommandText also resets CommandMatch through its setter; a null
				// response leaves CommandResponse null.
				this.CommandText = string.Empty;
				this.CommandResponse = response?.Trim();
			}

			this.BeginInvoke(action);
		}

		public void Reset()
		{
			try
			{
				// wasAborted is set before disconnecting so that OnErrorDetected swallows errors
				// while it is set; unlike Disconnect, this runs directly rather than through
				// BeginInvoke.
				this.wasAborted = true;
				this.connection.Disconnect();
			}
			catch (Exception ex)
			{
				this.LogException(ex);
			}
		}

		public void ExecuteMacro()
		{
			this.wasAborted = false;

			// Copy to local variable as user can change selection in other thread while executing
			var macro = this.SelectedMacro;

			// Each instruction's text is sent in order and its response is not inspected, so a
			// rejected line does not stop the rest; nothing here is recorded or added to history.
			void action()
			{
				if (!this.IsCommunicating)
				{
					this.connection.Connect(this.Controller.Address);
					this.OnPropertyChanged(nameof(this.IsCommunicating));
				}

				// Send commands
				foreach (var command in macro.Commands)
				{
					this.connection.SendCommand(command.Text + Environment.NewLine, DefaultCommandTimeout);
				}
			}

			this.BeginInvoke(action);
		}

		public void ClearBuffer()
		{
			this.buffer.Clear();
			this.OnPropertyChanged(nameof(this.LogMessages));
		}

		public void MacroStart()
		{
			// Allowed only from Idle or Paused. From Idle a fresh macro is created, its file name
			// generated from Macro, _ and .tcs and its Name taken from that file name without
			// extension; from Paused the existing recordingMacro resumes unchanged.
			if (this.MacroStatus != TCSMacroStatus.Idle && this.MacroStatus != TCSMacroStatus.Paused)
			{
				return;
			}

			if (this.MacroStatus == TCSMacroStatus.Idle)
			{
				this.recordingMacro = new TCSMacro();
				this.recordingMacro.FileName = this.GetUniqueMacroName();
				this.recordingMacro.Name = Path.GetFileNameWithoutExtension(this.recordingMacro.FileName);
			}

			this.MacroStatus = TCSMacroStatus.Recording;
		}

		public void MacroPause()
		{
			if (this.MacroStatus != TCSMacroStatus.Recording)
			{
				return;
			}

			this.MacroStatus = TCSMacroStatus.Paused;
		}

		public void MacroCancel()
		{
			if (this.MacroStatus != TCSMacroStatus.Recording && this.MacroStatus != TCSMacroStatus.Paused)
			{
				return;
			}

			// The unsaved macro is simply dropped; nothing is written to disk while recording.
			this.MacroStatus = TCSMacroStatus.Idle;
			this.recordingMacro = null;
		}

		public void MacroStop()
		{
			if (this.MacroStatus != TCSMacroStatus.Recording && this.MacroStatus != TCSMacroStatus.Paused)
			{
				return;
			}

			this.MacroStatus = TCSMacroStatus.Idle;

			// Copy to list
			this.AllMacros.Add(this.recordingMacro);

			// Select macro
			this.SelectedMacro = this.recordingMacro;
			// The handler is attached after SelectedMacro is set, and Macro_PropertyChanged
			// ignores the macro while it is still recordingMacro; SaveMacro then writes it once
			// under its generated FileName.
			this.recordingMacro.PropertyChanged += this.Macro_PropertyChanged;
			this.SaveMacro(this.recordingMacro);
			this.recordingMacro = null;
		}

		public void MacroDelete()
		{
			// Copy to local variable as user can change selection in other thread while deleting
			var macro = this.SelectedMacro;
			if (macro == null)
			{
				return;
			}

			// The macro leaves the list before its file is deleted; if the delete fails,
			// DeleteMacro only logs it and the macro stays removed.
			this.AllMacros.Remove(macro);
			this.DeleteMacro(macro);
			this.SelectedMacro = null;
		}

		public void MacroUpdate(TCSMacro macro, string text)
		{
			// The whole instruction list is replaced. Text is split on Environment.NewLine with
			// empty lines dropped, and each line becomes one instruction resolved through
			// MatchCommand; for example, "home\r\n\r\nwhere" on Windows yields two instructions.
			macro.Commands.Clear();

			foreach (var commandText in text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
			{
				var instruction = new TCSMacroInstruction(commandText, this.MatchCommand);
				macro.Commands.Add(instruction);
			}
		}

		public void MacroExport(TCSMacro macro, string destinationFile)
		{
			// Copy in case macro is changed in another thread
			var sourceFile = Path.Combine(this.cacheDirectory, macro.FileName);
			// The saved cache file is copied, not the in-memory object. Any existing destination
			// is deleted first because File.Copy without overwrite fails when the target exists.
			FileUtils.DeleteFile(destinationFile);
			File.Copy(sourceFile, destinationFile);
		}

		public void MacroImport(string file)
		{
			try
			{
				// The imported macro always gets a fresh unique file name, so importing the same
				// file twice gives two macros; errors are logged and rethrown to the caller.
				var macro = TCSMacro.Deserialize(File.ReadAllText(file, Encoding.UTF8), this.MatchCommand);
				macro.FileName = this.GetUniqueMacroName();
				macro.PropertyChanged += this.Macro_PropertyChanged;
				this.SaveMacro(macro);
				this.AllMacros.Add(macro);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
				throw;
			}

		}

		public void CommandExport(TCSCommandDefinition command, string destinationFile)
		{
			// Copy in case command is changed in another thread
			var sourceFile = Path.Combine(this.cacheDirectory, command.FileName);
			FileUtils.DeleteFile(destinationFile);
			File.Copy(sourceFile, destinationFile);
		}

		public void CommandImport(string file)
		{
			try
			{
				var text = File.ReadAllText(file, Encoding.UTF8);
				var command = TCSCommandDefinition.Deserialize(this.languageService, this.logService, text);
				// The file name is derived from Name, so the *.custom scan finds the file again at
				// the next start.
				command.FileName = command.Name + ".custom";

				// Names are compared ignoring case, against built-in commands first and then
				// custom ones; any clash aborts the import with a translated message before
				// anything is saved.
				var oldCommand = this.AvailableCommands.FirstOrDefault(c => string.Compare(c.Name, command.Name, true) == 0);
				if (oldCommand == null)
				{
					oldCommand = this.CustomCommands.FirstOrDefault(c => string.Compare(c.Name, command.Name, true) == 0);
				}

				if (oldCommand != null)
				{
					throw new InvalidOperationException(this.Translate("Common_TCSManager_CommandExists"));
				}

				this.SaveCommand(command);
				command.PropertyChanged += this.Command_PropertyChanged;
				this.CustomCommands.Add(command);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
				throw;
			}
		}

		public void DeletedCustomCommand()
		{
			// Copy to local variable as user can change selection in other thread while deleting
			var selectedCommand = this.SelectedCustomCommand;
			if (selectedCommand == null)
			{
				return;
			}

			// The definition and its name in AllTextCommands are removed together under the lock;
			// the file is deleted last, and a failure there is only logged.
			lock (this.lockObject)
			{
				this.CustomCommands.Remove(selectedCommand);
				this.AllTextCommands.Remove(selectedCommand.Name);
			}

			this.SelectedCustomCommand = null;
			this.DeleteCommand(selectedCommand);
		}

		public void AddCustomCommand(TCSCommandDefinition customCommand)
		{
			// The file is written before the definition joins CustomCommands;
			// InitializeTextCommandLinks then rebuilds the sorted name list to include it.
			this.SaveCommand(customCommand);

			lock (this.lockObject)
			{
				this.CustomCommands.Add(customCommand);
			}

			customCommand.PropertyChanged += this.Command_PropertyChanged;
			this.InitializeTextCommandLinks();
		}

		#endregion

		#region Methods

		private void AddToHistory(string text)
		{
			// History holds at most 20 unique entries, newest last, and callers hold the lock. A
			// repeated command is moved to the end without trimming; with 20 entries held, a new
			// command removes entry 0 and is appended, leaving 20.
			if (this.CommandHistory.Contains(text))
			{
				// Remove element
				this.CommandHistory.Remove(text);

				// Add at the end
				this.CommandHistory.Add(text);
				return;
			}

			if (this.CommandHistory.Count >= 20)
			{
				this.CommandHistory.RemoveAt(0);
			}

			this.CommandHistory.Add(text);
		}

		private void Controller_ConnectionStateChanged(bool isConnected)
		{
			// A disconnect is queued only when the controller reports a lost link while this TCS
			// connection is still up.
			if (!isConnected && this.IsCommunicating)
			{
				this.Disconnect();
			}
		}

		private void Connection_StatusMessageReceived(int portNumber, string message)
		{
			// Environment.TickCount stamps each line with milliseconds since system start, so
			// entries from the three connection events can be ordered.
			var text = $"[Status Port {portNumber} ({Environment.TickCount} ms)] {message}";
			this.AddMessage(text);
		}

		private void Connection_CommandReceived(int portNumber, string message)
		{
			var text = $"[Out Port {portNumber} ({Environment.TickCount} ms)] -> {message}";
			this.AddMessage(text);
		}

		private void Connection_CommandSent(int portNumber, string message)
		{
			var text = $"[In Port {portNumber} ({Environment.TickCount} ms)] <- {message}";
			this.AddMessage(text);
		}

		private void Macro_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(sender is TCSMacro macro))
			{
				return;
			}

			// Changes to the macro being recorded are not written here; MacroStop saves it once.
			if (macro == this.recordingMacro)
			{
				// Ignore callback
				return;
			}

			this.SaveMacro(macro);
		}

		private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(sender is TCSCommandDefinition command))
			{
				return;
			}

			// Every property change rewrites the whole definition file.
			this.SaveCommand(command);
		}

		private void SaveMacro(TCSMacro macro)
		{
			// Serialization and write failures are logged instead of thrown, so the
			// PropertyChanged handlers that call this never see them; the in-memory macro keeps
			// its changes either way.
			try
			{
				var text = TCSMacro.Serialize(macro);
				File.WriteAllText(Path.Combine(this.cacheDirectory, macro.FileName), text, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
			}
		}

		private void SaveCommand(TCSCommandDefinition command)
		{
			try
			{
				var text = TCSCommandDefinition.Serialize(command);
				File.WriteAllText(Path.Combine(this.cacheDirectory, command.FileName), text, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
			}
		}

		private void DeleteMacro(TCSMacro macro)
		{
			try
			{
				FileUtils.DeleteFile(Path.Combine(this.cacheDirectory, macro.FileName));
			}
			catch (Exception ex)
			{
				this.LogException(ex);
			}
		}

		private void DeleteCommand(TCSCommandDefinition command)
		{
			try
			{
				FileUtils.DeleteFile(Path.Combine(this.cacheDirectory, command.FileName));
			}
			catch (Exception ex)
			{
				this.LogException(ex);
			}
		}

		private void AddMessage(string text)
		{
			// Each message is trimmed before it enters the buffer, and LogMessages is re-notified
			// for every message.
			this.buffer.Add(text.Trim(), true);
			this.OnPropertyChanged(nameof(this.LogMessages));
		}

		/// <summary>
		/// Returns the first space-separated word and counts the remaining words as arguments; for
		/// example, "  pc 1 2  3 " gives "pc" with 3. Empty or blank text returns the trimmed,
		/// empty string with 0 arguments.
		/// </summary>
		private string GetCommandName(string text, out int numberOfArguments)
		{
			numberOfArguments = 0;

			// Try to extract command
			var command = text.Trim();
			if (!string.IsNullOrEmpty(command))
			{
				var parts = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 0)
				{
					command = parts.First();
					numberOfArguments = parts.Length - 1;
				}
			}

			return command;
		}

		/// <summary>
		/// Matches by prefix, ignoring case, on the first word only; the argument count is not
		/// used. The earliest registered built-in definition whose name starts with the word wins,
		/// custom commands are tried only when none does, and empty text returns null.
		/// </summary>
		private TCSCommandDefinition MatchCommand(string text)
		{
			TCSCommandDefinition matchedCommand = null;
			if (!string.IsNullOrEmpty(text))
			{
				var command = this.GetCommandName(text.Trim(), out var numberOfArguments);
				if (!string.IsNullOrEmpty(command))
				{
					matchedCommand = this.AvailableCommands
						.Where(c => c.Name.StartsWith(command, StringComparison.InvariantCultureIgnoreCase)).ToArray().FirstOrDefault();

					if (matchedCommand == null)
					{
						matchedCommand = this.CustomCommands
							.Where(c => c.Name.StartsWith(command, StringComparison.InvariantCultureIgnoreCase)).ToArray().FirstOrDefault();
					}
				}
			}

			return matchedCommand;
		}

		private void UpdateMatchingCommands()
		{
			this.CommandMatch = this.MatchCommand(this.CommandText);
		}

		private void HandleMacroStateChange()
		{
			switch (this.macroStatus)
			{
				case TCSMacroStatus.Idle:
					// Do nothing
					break;

				case TCSMacroStatus.Recording:
					// Do nothing
					break;

				case TCSMacroStatus.Paused:
					// Do nothing
					break;
			}
		}

		/// <summary>
		/// The predicate tells the generator which candidate names already exist among the
		/// AllMacros file names, compared ignoring case.
		/// </summary>
		private string GetUniqueMacroName()
		{
			var matchName = new Func<string, bool>(
				text => this.AllMacros.Any(m => string.Compare(m.FileName, text, true) == 0));

			return NameGeneratorUtil.Generate("Macro", "_", ".tcs", matchName, false);
		}

		/// <summary>
		/// Learns accepted commands. A word that is a prefix of any built-in name
		/// (culture-sensitive, case-sensitive) is left alone. If it prefixes a custom name, the
		/// first such definition only gains missing arguments; otherwise a new definition named
		/// after the word is built and offered through NewCommandDetected without being saved here.
		/// </summary>
		private void CheckCustomCommands(string text)
		{
			// Try to extract command
			var command = this.GetCommandName(text, out var numberOfArguments);
			if (string.IsNullOrEmpty(command))
			{
				return;
			}

			TCSCommandDefinition[] builtInCommands, customCommands;
			lock (this.lockObject)
			{
				builtInCommands = this.AvailableCommands.Where(c => c.Name.StartsWith(command)).ToArray();
				customCommands = this.CustomCommands.Where(c => c.Name.StartsWith(command)).ToArray();
			}

			if (builtInCommands.Any())
			{
				return;
			}

			TCSCommandDefinition newCommand;
			if (customCommands.Any())
			{
				// Update command with new parameters
				newCommand = customCommands.FirstOrDefault();
			}
			else
			{
				newCommand = new TCSCommandDefinition(this.languageService, this.logService);
				newCommand.Name = command;
				newCommand.DisplayName = command;
				newCommand.FileName = command + ".custom";
			}

			// Arguments are only appended, never removed: a definition with 1 argument seen as
			// "foo a b c" gains two more, named from arg and positions 2 and 3.
			if (newCommand.Arguments.Count < numberOfArguments)
			{
				for (var i = newCommand.Arguments.Count; i < numberOfArguments; ++i)
				{
					var newArgument = new TCSArgument(this.languageService, this.logService);
					newArgument.Name = "arg" + StringUtils.ToString(i + 1);
					newArgument.Description = "";
					newCommand.Arguments.Add(newArgument);
				}
			}

			// Existing custom definitions are updated in place without raising the event.
			if (!customCommands.Any())
			{
				var args = new TCSNewCommandDetectedArgs(newCommand);
				this.NewCommandDetected?.Invoke(this, args);
			}
		}

		#endregion
	}
}
