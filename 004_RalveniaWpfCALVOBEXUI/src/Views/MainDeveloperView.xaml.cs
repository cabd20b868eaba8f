/*
 * Hosts the main developer screen: a dock site of editor and tool windows plus a ribbon bar,
 * driven by callbacks from MainDeveloperViewModel. When the DataContext is set, the view keeps the
 * view model's document generator and notification service, assigns its own methods to the view
 * model's UINotifier delegates, listens to find, compilation and monitoring property changes, and
 * registers ribbon and keyboard commands. Each open request first looks for an existing document
 * window whose DataContext matches the requested project and file, path or log, and creates one
 * through the generator only when none is found. Closing windows saves editors to cache and
 * disposes their data, while dropped .pdl files are passed to the data log open command.
 */
using ActiproSoftware.Windows.Controls.Bars;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Wpf.Common.General.Views.Files;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Wpf.Common.Resources.Services.Documents;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using Ralvenia.Wpf.CALVOBEX.UI.ViewModels;
using Ralvenia.Wpf.CALVOBEX.UI.Views;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;

namespace Ralvenia.Wpf.CALVOBEX.UI.Views
{
	/// <summary>
	/// Interaction logic for MainDeveloperView.xaml
	/// </summary>
	public partial class MainDeveloperView
	{
		#region PROPERTIES

		/// <summary>
		/// Built in the constructor over dockSite with file-drop as the only format, and routes
		/// drags to OnFilesDragOver and drops to OnFilesDropped.
		/// </summary>
		readonly DropManager dropManager;

		/// <summary>
		/// Both services are taken from the view model in MainDeveloperView_DataContextChanged; the
		/// handlers that use them are only hooked up there, after these are set.
		/// </summary>
		IUIDocumentGenerator documentGenerator;
		INotificationService notificationService;

		/// <summary>
		/// Set by UpdateDockSiteFocusTracking on each dock-site focus event and read by
		/// UpdateFocusState to decide whether to pull focus back to the dock site.
		/// </summary>
		bool docksiteHasFocus;
		/// <summary>
		/// Captured when save mode starts and focused again when it ends, because the dock site is
		/// disabled for the duration of the save.
		/// </summary>
		UIElement focusedElementBeforeSave;

		/// <summary>
		/// Null whenever the DataContext is not a MainDeveloperViewModel; ApplyInputBindings and
		/// OnFilesDropped check for that before using it.
		/// </summary>
		MainDeveloperViewModel ViewModel => (DataContext as MainDeveloperViewModel);
		/// <summary>
		/// Created in InitializeCommands and bound to Ctrl+Shift+F in ApplyInputBindings, which
		/// must run after it or that key binding would get a null command.
		/// </summary>
		DelegateCommand SelectFindCommand { get; set; }

		#endregion
		#region CONSTRUCTORS

		public MainDeveloperView()
		{
			// InitializeComponent must come first because the drop manager below needs the
			// dockSite element it creates.
			InitializeComponent();

			// View model wiring waits for the DataContext, since the view is constructed before a
			// view model is assigned.
			DataContextChanged += MainDeveloperView_DataContextChanged;

			//-INIT DRAG/DROP HELPER
			string[] validFormats = new string[] { DataFormats.FileDrop };
			dropManager = new DropManager(dockSite, validFormats, OnFilesDropped, OnFilesDragOver);
		}

		#endregion
		#region EVENTS

		/// <summary>
		/// This method will set the ViewModel relevant event handlers.
		/// </summary>
		void MainDeveloperView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			//-GET INTERFACES FOR VIEW
			this.documentGenerator = this.ViewModel.DocumentGenerator;
			this.notificationService = this.ViewModel.NotificationService;

			//-REGISTER FOR EVENTS
			ViewModel.ErrorDetected += ViewModel_ErrorDetected;
			// Each UINotifier member is assigned with =, so a later DataContext change replaces
			// these delegates rather than stacking them; the view model calls them to have the
			// view open, close, save or navigate windows.
			ViewModel.UINotifier.OpenFileEditor = ViewModel_OpenFileEditor;
			ViewModel.UINotifier.CloseFileEditor = ViewModel_CloseFileEditor;
			ViewModel.UINotifier.CheckFileEditorOpened = ViewModel_CheckFileEditorOpened;
			ViewModel.UINotifier.CloseOnlineEditors = ViewModel_CloseOnlineEditors;
			ViewModel.UINotifier.SaveFileEditor = ViewModel_SaveFileEditor;
			ViewModel.UINotifier.SaveModeChanged = ViewModel_SaveModeChanged;
			ViewModel.UINotifier.NavigateToProjectVariable = ViewModel_NavigateToProjectVariable;
			ViewModel.UINotifier.NavigateToVisualResourceLink = ViewModel_NavigateToVisualResourceLink;
			ViewModel.UINotifier.NavigateToFindResult = ViewModel_NavigateToFindResult;
			ViewModel.UINotifier.ReplaceFindResult = ViewModel_ReplaceFindResult;
			ViewModel.UINotifier.NavigateToError = ViewModel_NavigateToError;
			ViewModel.UINotifier.NavigateToLine = ViewModel_NavigateToLine;
			ViewModel.UINotifier.OpenFileViewer = ViewModel_OpenFileViewer;
			ViewModel.UINotifier.ViewDataLog = ViewModel_ViewDataLog;
			ViewModel.UINotifier.CloseMemoryDataLogs = ViewModel_CloseMemoryDataLogs;
			ViewModel.UINotifier.UpdateFocusState = ViewModel_UpdateFocusState;
			ViewModel.UINotifier.ShowVisionToolProperties = ViewModel_ShowVisionToolProperties;

			// Unlike the UINotifier delegates these are += subscriptions; the handlers react only
			// to the Results, CompilationErrors and Items property names.
			ViewModel.GeneralContext.FindResults.PropertyChanged += FindResults_PropertyChanged;
			ViewModel.GplContext.CompilationStatus.PropertyChanged += CompilationStatus_PropertyChanged;
			ViewModel.GplContext.MonitoringManager.PropertyChanged += MonitoringManager_PropertyChanged;
			// Lets the view model obtain the dock and ribbon layout from the view through
			// GetCurrentLayout.
			ViewModel.CurrentLayoutFactory = GetCurrentLayout;

			//-COMMANDS
			InitializeCommands();

			//-INITIALIZE RIBBON BAR
			InitializeRibbonBar();

			//-TAG INPUT BINDINGS
			ApplyInputBindings(mainGrid);
		}

		#endregion
		#region COMMANDS

		/// <summary>
		/// Runs on every DataContext change, so a new SelectFindCommand is created each time.
		/// </summary>
		void InitializeCommands()
		{
			//-COMMANDS
			this.SelectFindCommand = new DelegateCommand(OnSelectFind);
		}

		#endregion
		#region INIT

		/// <summary>
		/// Maps ribbon keys to commands: twenty keys each activate one tool window, four run
		/// dock-site window operations, and the find key uses the view model's FindAllCommand,
		/// which is why this needs ViewModel set.
		/// </summary>
		void InitializeRibbonBar()
		{
			//-MAIN WINDOW COMMANDS
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_ProjectManager", new ActivateToolWindowCommand(projectManagerToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_Threads", new ActivateToolWindowCommand(threadsToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_Console", new ActivateToolWindowCommand(userConsoleToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_Output", new ActivateToolWindowCommand(outputToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_WatchWindow", new ActivateToolWindowCommand(watchWindowToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_Breakpoints", new ActivateToolWindowCommand(breakpointsToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_VirtualPendant", new ActivateToolWindowCommand(virtualPenantToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_IO", new ActivateToolWindowCommand(ioDisplayToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_DialogManager", new ActivateToolWindowCommand(dialogManagerToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Gpl_CompilationResults", new ActivateToolWindowCommand(compileResultsToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Help_Gpl_ObjectBrowser", new ActivateToolWindowCommand(objectBrowserToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Help_StatementBrowser", new ActivateToolWindowCommand(statementBrowserToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_General_TCSManager", new ActivateToolWindowCommand(tcsManagerToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_General_FileManager", new ActivateToolWindowCommand(fileManagerToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Find_FindResults", new ActivateToolWindowCommand(findResultsToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Vision_ProjectManager", new ActivateToolWindowCommand(visionProjectToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Vision_Cameras", new ActivateToolWindowCommand(visionCamerasToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Vision_ToolProperties", new ActivateToolWindowCommand(visionToolPropertiesToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Visualizer_3DDisplay", new ActivateToolWindowCommand(visualizerToolWindow));
			this.ribbonBar.ResisterCommand("Key_ToolWindow_Visualizer_Resources", new ActivateToolWindowCommand(visualizerResourcesToolWindow));
			// These four act on the whole dock site rather than on a single tool window.
			this.ribbonBar.ResisterCommand("Key_Command_Window_CloseAllDocuments", new DockSiteCommandCommand(dockSite, DockSiteCommandCommand.Operation.CloseAllDocuments));
			this.ribbonBar.ResisterCommand("Key_Command_Window_Cascade", new DockSiteCommandCommand(dockSite, DockSiteCommandCommand.Operation.Cascade));
			this.ribbonBar.ResisterCommand("Key_Command_Window_TileHorizontally", new DockSiteCommandCommand(dockSite, DockSiteCommandCommand.Operation.TileHorizontal));
			this.ribbonBar.ResisterCommand("Key_Command_Window_VerticallyHorizontally", new DockSiteCommandCommand(dockSite, DockSiteCommandCommand.Operation.TileVertical));

			//-FIND COMMANDS
			this.ribbonBar.ResisterCommand("Group_Find_Settings_FindWhat", ViewModel.GeneralContext.Commands.FindAllCommand);
		}

		#endregion
		#region HANDLERS

		/// <summary>
		/// Returns without action when either argument is null; otherwise picks the editor by file
		/// kind inside a dispatched action, and kinds other than Code, Object, Sequence and Visual
		/// open nothing.
		/// </summary>
		void ViewModel_OpenFileEditor(GplProject project, GplFile file)
		{
			if ((project == null) || (file == null))
				return;

			var action = new Action(() =>
			{
				// The try sits inside the action so failures raised while it runs on the
				// Dispatcher are reported through the notification service.
				try
				{
					if (file.Kind == GplFileType.Code) OnOpenCodeEditor(project, file);
					if (file.Kind == GplFileType.Object) OnOpenObjectEditor(project, file);
					if (file.Kind == GplFileType.Sequence) OnOpenSequenceEditor(project, file);
					if (file.Kind == GplFileType.Visual) OnOpenSceneEditor(project, file);
				}
				catch (Exception e)
				{
					this.notificationService.DisplayError(e, true);
				}
			});

			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// Unlike opening, closing is done directly without a Dispatcher call.
		/// </summary>
		void ViewModel_CloseFileEditor(GplProject project, GplFile file)
		{
			if ((project == null) || (file == null))
				return;

			this.OnCloseEditor(project, file);
		}

		/// <summary>
		/// Uses the same IsMatch test as the open methods, so it reports true exactly when an open
		/// request for this project and file would find an existing window.
		/// </summary>
		private bool ViewModel_CheckFileEditorOpened(GplProject project, GplFile file)
		{
			return dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file)) != null;
		}

		void ViewModel_CloseOnlineEditors()
		{
			// Online editors are windows whose GplDocumentData project source is anything but
			// Local; the query is copied to an array first because closing a window removes it
			// from DocumentWindows during the loop.
			var onlineEditors = dockSite.DocumentWindows.Where(w => w.DataContext is GplDocumentData).Where(w => ((GplDocumentData)w.DataContext).Project.Source != ProjectSource.Local).ToArray();
			foreach (var editor in onlineEditors)
			{
				editor.Close();
			}
		}

		/// <summary>
		/// Finds the open editor of the matching kind and asks it to SaveToCache; if no window is
		/// open for the file, each OnSave method returns without action.
		/// </summary>
		void ViewModel_SaveFileEditor(GplProject project, GplFile file)
		{
			if ((project == null) || (file == null))
				return;

			if (file.Kind == GplFileType.Code) this.OnSaveCodeEditor(project, file);
			if (file.Kind == GplFileType.Object) this.OnSaveObjectEditor(project, file);
			if (file.Kind == GplFileType.Sequence) this.OnSaveSequenceEditor(project, file);
			if (file.Kind == GplFileType.Visual) this.OnSaveSceneEditor(project, file);
		}

		/// <summary>
		/// The dock site is disabled while saving so editors cannot be changed mid-save; the
		/// focused element is captured before disabling and focused again after re-enabling.
		/// </summary>
		void ViewModel_SaveModeChanged(bool isSaving)
		{
			var action = new Action(() =>
			{
				if (isSaving)
				{
					focusedElementBeforeSave = Keyboard.FocusedElement as UIElement;
				}

				dockSite.IsEnabled = !isSaving;

				if (!isSaving)
				{
					focusedElementBeforeSave?.Focus();
				}
			});

			this.Dispatcher.SafeBeginInvoke(action, true);
		}

		void ViewModel_ErrorDetected(Exception ex)
		{
			notificationService.DisplayError(ex);
		}

		/// <summary>
		/// Returns null for a non-Object file; otherwise reuses the matching window or creates one
		/// through the generator, hooks its GotFocus so focusing it selects the file in the project
		/// listing, adds it to the dock site and activates it.
		/// </summary>
		GplMotionObjectDocumentWindow OnOpenObjectEditor(GplProject project, GplFile file)
		{
			//-CHECK FILE KIND
			if (file.Kind != GplFileType.Object)
				return null;

			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				GplMotionObjectDocumentWindow tempWindaow;
				this.documentGenerator.CreateMotionObjectDocument(project, file, out var data, out tempWindaow);

				//-ADD TO ROOT DOCSITE
				window = tempWindaow;

				window.GotFocus += DocumentWindow_GotFocus;
				this.dockSite.DocumentWindows.Add(window);
			}

			//-BRING WINDOW TO THE FRONT
			window.Activate();

			//-RETURN
			return window as GplMotionObjectDocumentWindow;
		}

		/// <summary>
		/// Same find-or-create pattern as OnOpenObjectEditor, plus tracking the sequence in
		/// EditingSequences when the window is new; OnDockSiteWindowsClosed removes it again when
		/// the window closes.
		/// </summary>
		GplSequenceDocumentWindow OnOpenSequenceEditor(GplProject project, GplFile file)
		{
			//-CHECK FILE KIND
			if (file.Kind != GplFileType.Sequence)
				return null;

			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				GplSequenceDocumentWindow tempWindow;
				this.documentGenerator.CreateSequenceDocument(project, file, out var data, out tempWindow);

				//-ADD TO ROOT DOCSITE
				window = tempWindow;

				window.GotFocus += DocumentWindow_GotFocus;
				this.dockSite.DocumentWindows.Add(window);
				var sequence = data.Sequence;

				// Only a non-null sequence is tracked, and because this block runs only when a
				// window is created, reopening an existing window does not add it twice.
				if (sequence != null)
				{
					this.ViewModel.EditingSequences.Add(sequence);
				}
			}

			//-BRING WINDOW TO THE FRONT
			window.Activate();

			//-RETURN
			return window as GplSequenceDocumentWindow;
		}

		/// <summary>
		/// The as cast yields null if the matching window is not a sequence window, and then
		/// nothing is saved.
		/// </summary>
		void OnSaveSequenceEditor(GplProject project, GplFile file)
		{
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file)) as GplSequenceDocumentWindow;
			if (window == null)
				return;

			window.SaveToCache();
		}

		/// <summary>
		/// Same find-or-create pattern, for Visual files.
		/// </summary>
		GplSceneDocumentWindow OnOpenSceneEditor(GplProject project, GplFile file)
		{
			//-CHECK FILE KIND
			if (file.Kind != GplFileType.Visual)
				return null;

			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				GplSceneDocumentWindow tempWindow;
				this.documentGenerator.CreateSceneDocument(project, file, out var data, out tempWindow);

				//-ADD TO ROOT DOCSITE
				window = tempWindow;

				window.GotFocus += DocumentWindow_GotFocus;
				this.dockSite.DocumentWindows.Add(window);
			}

			//-BRING WINDOW TO THE FRONT
			window.Activate();

			//-RETURN
			return window as GplSceneDocumentWindow;
		}

		void OnSaveSceneEditor(GplProject project, GplFile file)
		{
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file)) as GplSceneDocumentWindow;
			if (window == null)
				return;

			window.SaveToCache();
		}


		/// <summary>
		/// Mirrors OnSaveSequenceEditor for motion object windows.
		/// </summary>
		void OnSaveObjectEditor(GplProject project, GplFile file)
		{
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file)) as GplMotionObjectDocumentWindow;
			if (window == null)
				return;

			window.SaveToCache();
		}

		/// <summary>
		/// Activation here is conditional: an existing window is activated only when forceActive is
		/// true and it is not already the active dock window. A newly created window always forces
		/// activation, so a caller passing false still sees a new editor brought to front. Example:
		/// an existing inactive editor with forceActive false stays in the background.
		/// </summary>
		GplProgramDocumentWindow OnOpenCodeEditor(GplProject project, GplFile file, bool forceActive = true)
		{
			//-CHECK FILE KIND
			if (file.Kind != GplFileType.Code)
				return null;

			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				GplProgramDocumentWindow tempWindow;
				this.documentGenerator.CreateProgramDocument(project, file, out var data, out tempWindow);

				//-ADD TO ROOT DOCSITE
				window = tempWindow;

				window.GotFocus += DocumentWindow_GotFocus;
				this.dockSite.DocumentWindows.Add(window);

				forceActive = true;
			}

			//-BRING WINDOW TO THE FRONT
			if ((this.dockSite.ActiveWindow != window) && forceActive)
			{
				window.Activate();
			}

			//-RETURN
			return window as GplProgramDocumentWindow;
		}

		/// <summary>
		/// Closes the window for any file kind, since IsMatch only compares project and file.
		/// </summary>
		void OnCloseEditor(GplProject project, GplFile file)
		{
			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file));
			if (window == null)
				return;

			window.Close();
		}

		void OnSaveCodeEditor(GplProject project, GplFile file)
		{
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, project, file)) as GplProgramDocumentWindow;
			if (window == null)
				return;

			window.SaveToCache();
		}

		/// <summary>
		/// File viewers are matched by connection and full path, not by project, and get no
		/// GotFocus handler, so focusing one leaves the project listing selection unchanged.
		/// </summary>
		FileDocumentWindow OnOpenFileViewer(FileDocumentData file)
		{
			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, file));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				FileDocumentWindow documentWindow;
				this.documentGenerator.CreateFileDocumentViewer(file, out documentWindow);

				//-ADD TO ROOT DOCSITE
				window = documentWindow;
				this.dockSite.DocumentWindows.Add(window);
			}

			//-BRING WINDOW TO THE FRONT
			if (this.dockSite.ActiveWindow != window)
			{
				window.Activate();
			}

			//-RETURN
			return window as FileDocumentWindow;
		}

		/// <summary>
		/// Data log windows are matched by their DataLog and, like file viewers, get no GotFocus
		/// handler.
		/// </summary>
		DataLogDocumentWindow OnOpenDataLog(DataLogSource dataLogSource, DataLog dataLog)
		{
			//-CHECK IF WINDOW EXISTS
			var window = this.dockSite.DocumentWindows.FirstOrDefault(w => this.IsMatch(w, dataLogSource, dataLog));

			//-COULD NOT FIND WINDOW
			if (window == null)
			{
				//-CREATE DOCUMENT
				DataLogDocumentWindow documentWindow;
				this.documentGenerator.CreateDataLogDocument(dataLogSource, dataLog, out var data, out documentWindow);

				//-ADD TO ROOT DOCSITE
				window = documentWindow;
				this.dockSite.DocumentWindows.Add(window);
			}

			//-BRING WINDOW TO THE FRONT
			if (this.dockSite.ActiveWindow != window)
			{
				window.Activate();
			}

			//-RETURN
			return window as DataLogDocumentWindow;
		}

		#endregion
		#region INTERNAL EVENTS

		/// <summary>
		/// This method will select the project and file for the active code editor
		/// </summary>
		void DocumentWindow_GotFocus(object sender, RoutedEventArgs e)
		{
			// The sender is cast with as, so a sender that is not a DocumentWindow reaches
			// FocusFileInProjectDisplay as null and is ignored there.
			FocusFileInProjectDisplay(sender as DocumentWindow);
		}

		/// <summary>
		/// This method will select the file in the project display
		/// </summary>
		void FocusFileInProjectDisplay(DocumentWindow window)
		{
			// Windows whose data is not GplDocumentData, such as file viewers and data logs, leave
			// the project listing selection unchanged.
			var data = (window?.DataContext as GplDocumentData);
			if (data != null)
			{
				this.ProjectListing.FocusFileInProjectDisplay(data.File);
			}
		}

		/// <summary>
		/// Both file and project must match, so the same file object under two different projects
		/// counts as two documents.
		/// </summary>
		private bool IsMatch(DocumentWindow window, GplProject project, GplFile file)
		{
			var data = window.DataContext as GplDocumentData;
			return (data != null) && (data.File == file) && (data.Project == project);
		}

		private bool IsMatch(DocumentWindow window, FileDocumentData file)
		{
			var data = window.DataContext as FileDocumentData;
			// Two viewers on the same path but different connections count as different documents.
			return (data != null) && (data.Connection == file.Connection) && (data.FullPath == file.FullPath);
		}

		bool IsMatch(DocumentWindow window, DataLogSource dataLogSource, DataLog dataLog)
		{
			var data = window.DataContext as DataLogDocumentData;
			// Matches on the DataLog held by the window's DataLogDocumentData.
			return (data != null) && (data.DataLog == dataLog);
		}

		bool IsMatch(DocumentWindow window, DataLogSource dataLogSource)
		{
			var data = window.DataContext as DataLogDocumentData;
			// Matches every data log window from one source, which lets CloseMemoryDataLogs close
			// all Memory logs in one pass.
			return (data != null) && (data.Source == dataLogSource);
		}

		/// <summary>
		/// Only a change to Results brings the find results window forward; other property changes
		/// are ignored.
		/// </summary>
		void FindResults_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Results")
			{
				var action = new Action(() => { ShowFindResults(); });
				this.Dispatcher.SafeBeginInvoke(action);
			}
		}

		void CompilationStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The results window is brought up only when the error list is non-empty, so a clean
			// compile does not open it.
			if (e.PropertyName == "CompilationErrors")
			{
				if (ViewModel.GplContext.CompilationStatus.CompilationErrors.Any())
				{
					var action = new Action(() => { this.ShowCompilationResults(); });
					this.Dispatcher.SafeBeginInvoke(action);
				}
			}
		}

		void MonitoringManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A change to the monitored Items brings up the watch window.
			if (e.PropertyName == "Items")
			{
				var action = new Action(() => { ShowWatchWindow(); });
				this.Dispatcher.SafeBeginInvoke(action);
			}
		}

		void ShowFindResults()
		{
			findResultsToolWindow.Activate();
		}

		void ShowCompilationResults()
		{
			// Skipped when the window is already visible or set to auto-hide, so an auto-hidden
			// results pane is not forced open.
			if (!compileResultsToolWindow.IsVisible && (compileResultsToolWindow.State != DockingWindowState.AutoHide))
				compileResultsToolWindow.Activate(false);
		}

		void ShowWatchWindow()
		{
			// Only activated when hidden; an already visible watch window is left alone.
			if (!watchWindowToolWindow.IsVisible)
				watchWindowToolWindow.Activate(false);
		}

		void ViewModel_NavigateToProjectVariable(GplProject project, GplFile file, GplProjectData projectData)
		{
			var action = new Action(() => { NavigateToProjectVariable(project, file, projectData); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// Only Object files are handled; for any other kind the request does nothing.
		/// </summary>
		void NavigateToProjectVariable(GplProject project, GplFile file, GplProjectData projectData)
		{
			//-OBJECT FILE
			if (file.Kind == GplFileType.Object)
			{
				var window = this.OnOpenObjectEditor(project, file);
				if (window != null)
				{
					window.SelectVariable(projectData);
				}
			}
		}


		void ViewModel_NavigateToVisualResourceLink(GplProject project, GplFile file, VisualResourceLink virtualResourceLink)
		{
			var action = new Action(() => { this.NavigateToVisualResourceLink(project, file, virtualResourceLink); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void NavigateToVisualResourceLink(GplProject project, GplFile file, VisualResourceLink virtualResourceLink)
		{
			// OnOpenSceneEditor returns null for non-Visual files, and the selection is then
			// skipped.
			var window = this.OnOpenSceneEditor(project, file);
			if (window != null)
			{
				window.SelectResourceLink(virtualResourceLink);
			}
		}


		/// <summary>
		/// Dispatches on the runtime result type; result types other than these three are ignored.
		/// </summary>
		void ViewModel_NavigateToFindResult(FindResultBase result)
		{
			switch (result)
			{
				case GplFindResult gplResult:
					this.NavigateToFindResult(gplResult);
					break;
				case SequenceFindResult sequenceResult:
					this.NavigateToFindResult(sequenceResult);
					break;
				case VisualDisplayFindResult virtualResult:
					this.NavigateToFindResult(virtualResult);
					break;
			}
		}

		/// <summary>
		/// The null File check runs before dispatching, while the kind check runs inside the
		/// action; Code results go to the program editor, Object results to the motion object
		/// editor, and other kinds do nothing.
		/// </summary>
		void NavigateToFindResult(GplFindResult result)
		{
			//-CHECK FILE
			if (result.File == null)
				return;

			var action = new Action(() =>
			{
				//-CODE FILE
				if (result.File.Kind == GplFileType.Code)
				{
					this.NavigateToCodeFindResult(result);
				}

				//-OBJECT FILE
				if (result.File.Kind == GplFileType.Object)
				{
					this.NavigateToObjectFindResult(result);
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void NavigateToFindResult(SequenceFindResult result)
		{
			//-CHECK FILE
			if (result.File == null)
				return;

			var action = new Action(() =>
			{
				//-SEUQNECE FILE
				if (result.File.Kind == GplFileType.Sequence)
				{
					this.NavigateToSequenceFindResult(result);
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void NavigateToFindResult(VisualDisplayFindResult result)
		{
			//-CHECK FILE
			if (result.File == null)
				return;

			var action = new Action(() =>
			{
				//-VISUAL FILE
				if (result.File.Kind == GplFileType.Visual)
				{
					this.NavigateToVisualDisplayFindResult(result);
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}


		void ViewModel_ReplaceFindResult(FindResultBase result, string replaceText)
		{
			// Filters to GplFindResultBase so File can be checked for null once before the
			// specific overload is chosen; the three overloads then only check the file kind.
			if (!(result is GplFindResultBase gplResult))
				return;

			if (gplResult.File == null)
				return;

			switch (result)
			{
				case GplFindResult gplResult1:
					this.ReplaceFindResult(gplResult1, replaceText);
					break;
				case SequenceFindResult sequenceResult:
					this.ReplaceFindResult(sequenceResult, replaceText);
					break;
				case VisualDisplayFindResult virtualResult:
					this.ReplaceFindResult(virtualResult, replaceText);
					break;
			}
		}

		/// <summary>
		/// Each branch navigates first, which opens or reuses the editor and selects the result,
		/// then has the returned window apply the replacement.
		/// </summary>
		void ReplaceFindResult(GplFindResult result, string replaceText)
		{
			var action = new Action(() =>
			{
				//-CODE FILE
				if (result.File.Kind == GplFileType.Code)
				{
					var window = this.NavigateToCodeFindResult(result);
					window?.ReplaceText(result, replaceText);
				}

				//-OBJECT FILE
				if (result.File.Kind == GplFileType.Object)
				{
					//-ASSUMPTION - NAVIGATION WILL BE HANDLED BY SELECTION ON REFERNECE VIEW AND NOT ON REFERENCE FIND
					if (result is ReferenceFindResult referenceResult)
					{
						// Only ReferenceFindResult instances are handled in Object files; other
						// result types there are ignored. The editor is opened here and again
						// inside NavigateToObjectFindResult, where the second call finds the
						// existing window.
						var window = this.OnOpenObjectEditor(result.Project, result.File);
						if (window != null)
						{
							var variable = this.NavigateToObjectFindResult(referenceResult);
							variable?.Data.RenameVariables(referenceResult, replaceText);
						}
					}
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void ReplaceFindResult(SequenceFindResult result, string replaceText)
		{
			var action = new Action(() =>
			{
				//-SEQUENCE FILE
				if (result.File.Kind == GplFileType.Sequence)
				{
					var window = this.NavigateToSequenceFindResult(result);
					window?.ReplaceText(result, replaceText);
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void ReplaceFindResult(VisualDisplayFindResult result, string replaceText)
		{
			var action = new Action(() =>
			{
				//-VISUAL FILE
				if (result.File.Kind == GplFileType.Visual)
				{
					var window = this.NavigateToVisualDisplayFindResult(result);
					window?.ReplaceText(result, replaceText);
				}
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// Opens with the default forceActive so the editor is in front before SelectResult; the
		/// window is returned so the replace path can reuse it.
		/// </summary>
		GplProgramDocumentWindow NavigateToCodeFindResult(GplFindResult result)
		{
			var window = this.OnOpenCodeEditor(result.Project, result.File);
			window?.SelectResult(result);

			//-RETURN WINDOW TO MAKE REPLACE EASIER
			return window;
		}

		GplMotionObjectDocumentWindow NavigateToObjectFindResult(GplFindResult result)
		{
			var window = this.OnOpenObjectEditor(result.Project, result.File);
			window?.SelectResult(result);

			//-RETURN WINDOW TO MAKE REPLACE EASIER
			return window;
		}

		GplSequenceDocumentWindow NavigateToSequenceFindResult(SequenceFindResult result)
		{
			var window = this.OnOpenSequenceEditor(result.Project, result.File);
			window?.SelectResult(result);

			//-RETURN WINDOW TO MAKE REPLACE EASIER
			return window;
		}

		GplSceneDocumentWindow NavigateToVisualDisplayFindResult(VisualDisplayFindResult result)
		{
			var window = this.OnOpenSceneEditor(result.Project, result.File);
			window?.SelectResult(result);

			//-RETURN WINDOW TO MAKE REPLACE EASIER
			return window;
		}

		void ViewModel_NavigateToError(CompilationErrorBase error)
		{
			var action = new Action(() => { NavigateToError(error); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// Only Code and Object files are handled; errors in other file kinds are not navigated.
		/// Either editor receives SelectError after being opened or reused.
		/// </summary>
		void NavigateToError(CompilationErrorBase error)
		{
			var fileKind = error.File.Kind;

			//-FILE IS PROGRAM
			if (fileKind == GplFileType.Code)
			{
				var window = this.OnOpenCodeEditor(error.Project, error.File);
				window?.SelectError(error);
			}

			//-FILE IS OBJECT
			if (fileKind == GplFileType.Object)
			{
				var window = this.OnOpenObjectEditor(error.Project, error.File);
				window?.SelectError(error);
			}
		}

		void ViewModel_NavigateToLine(GplProject project, GplFile file, int lineNumber)
		{
			var action = new Action(() => { NavigateToLine(project, file, lineNumber); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// lineNumber is passed to SelectLine unchanged; nothing happens for non-Code files because
		/// OnOpenCodeEditor returns null.
		/// </summary>
		void NavigateToLine(GplProject project, GplFile file, int lineNumber)
		{
			var window = this.OnOpenCodeEditor(project, file);

			window?.SelectLine(lineNumber);
		}

		void ViewModel_OpenFileViewer(FileDocumentData file)
		{
			var action = new Action(() => { this.OpenFileViewer(file); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void OpenFileViewer(FileDocumentData file)
		{
			//-WINDOW WILL REFRESH ON ACTIVATE, BEING THIS SHORT CIRCUITS TO ACTIVATE IMMEDIATE
			var window = this.OnOpenFileViewer(file);
			// Runs on reused windows too, so an already open viewer receives the latest
			// FileDocumentData.
			window?.UpdateContents(file);
		}

		void ViewModel_ViewDataLog(DataLogSource dataLogSource, DataLog dataLog)
		{
			var action = new Action(() => { this.ViewDataLog(dataLogSource, dataLog); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void ViewDataLog(DataLogSource dataLogSource, DataLog dataLog)
		{
			// The returned window is not needed; opening or activating it is the whole effect.
			this.OnOpenDataLog(dataLogSource, dataLog);
		}

		void ViewModel_CloseMemoryDataLogs()
		{
			var action = new Action(() => { this.CloseMemoryDataLogs(); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		void CloseMemoryDataLogs()
		{
			// Copied to an array before closing, since each Close removes the window from
			// DocumentWindows.
			var windows = dockSite.DocumentWindows.Where(w => this.IsMatch(w, DataLogSource.Memory)).ToArray();

			foreach (var window in windows)
			{
				window.Close();
			}
		}

		void ViewModel_UpdateFocusState()
		{
			var action = new Action(() => { this.UpdateFocusState(); });
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// UpdateFocusState runs right after activation, so focus goes back to the dock site if
		/// docksiteHasFocus was set.
		/// </summary>
		void ViewModel_ShowVisionToolProperties()
		{
			var action = new Action(() =>
			{
				visionToolPropertiesToolWindow.Activate();
				UpdateFocusState();
			});
			this.Dispatcher.SafeBeginInvoke(action);
		}

		/// <summary>
		/// Sometimes an external dialog will activate from the GPL server. This allows returning focus so that the user can keep
		/// working.
		/// </summary>
		void UpdateFocusState()
		{
			// docksiteHasFocus reflects the last dock-site focus event handled, not a fresh check.
			if (docksiteHasFocus)
			{
				dockSite.Focus();
			}
		}

		/// <summary>
		/// Walks up the visual tree from the keyboard-focused element and records true only when
		/// one of its visual ancestors is a SyntaxEditor. Example: focus on the text area inside a
		/// program editor gives true; focus on a list in a tool window gives false.
		/// </summary>
		void UpdateDockSiteFocusTracking()
		{
			var focused = false;
			var obj = Keyboard.FocusedElement as DependencyObject;
			while (obj != null)
			{
				// The parent is taken before the type test, so the walk ends past the visual root
				// with null when no editor is found.
				obj = VisualTreeHelper.GetParent(obj);
				if (obj is SyntaxEditor)
				{
					focused = true;
					break;
				}
			}
			docksiteHasFocus = focused;
		}

		#endregion
		#region DOCKSITE EVENTS

		/// <summary>
		/// Keeps the project listing in step with the primary document, as DocumentWindow_GotFocus
		/// does for editor windows.
		/// </summary>
		void OnDockSitePrimaryDocumentChanged(object sender, DockingWindowEventArgs e)
		{
			FocusFileInProjectDisplay(e.Window as DocumentWindow);
		}

		/// <summary>
		/// Closes child control in windows that are closing.
		/// </summary>
		void OnDockSiteWindowsClosed(object sender, DockingWindowsEventArgs e)
		{
			//-SAVE TO CACHE
			var editors = e.Windows.Where(w => w is IGplDocumentWindow).Cast<IGplDocumentWindow>().ToArray();
			// All editors are saved to cache before any disposal in the next loop, and each save
			// has its own try so one failure does not stop the others.
			foreach (var editor in editors)
			{
				try
				{
					editor.SaveToCache();
				}
				catch (Exception ex)
				{
					this.notificationService.DisplayError(ex);
				}
			}

			// Per window: drop its sequence from EditingSequences, dispose its document data, then
			// the window and any disposable tool window content. Errors are reported per window so
			// the loop continues.
			foreach (var window in e.Windows)
			{
				try
				{
					//-REMOVE SEQUENCE
					if (window.DataContext is GplSequenceDocumentData sequenceDocument)
					{
						this.ViewModel.EditingSequences.Remove(sequenceDocument.Sequence);
					}

					//-DISPOSE DOCUMENT
					(window.DataContext as GplDocumentData)?.Dispose();
					(window.DataContext as DataLogDocumentData)?.Dispose();

					//-DISPOSE PANE CONTROL
					(window as IDisposable)?.Dispose();
					if (window is ToolWindow tool)
					{
						if (tool.Content is IDisposable control)
							control.Dispose();
					}
				}
				catch (Exception ex)
				{
					this.notificationService.DisplayError(ex);
				}
			}
		}

		/// <summary>
		/// One handler serves both gaining and losing focus, recomputing the flag from the current
		/// keyboard focus each time.
		/// </summary>
		void OnDockSiteGotOrLostFocus(object sender, RoutedEventArgs e)
		{
			//-SYNTAX EDITORS ARE HANDLING FOCUS IN PREVIEWGOTKEYBOARD FOCUS AND PEFORMING AN ASYNC FOCUS UPDATE WILL CAUSE FOCUS TO BE
			//-TAKEN FROM SOME TOOL WINDOWS (ASYNC IS NEEDED IN CASE SYNTAX EDITOR STEALS FOCUS, TO KEEP USER IN CONTROL)
			UpdateDockSiteFocusTracking();
		}

		/// <summary>
		/// Newly opened windows get the same key bindings as mainGrid, so shortcuts also work in
		/// each opened window.
		/// </summary>
		void OnDockSiteWindowsOpened(object sender, DockingWindowsEventArgs e)
		{
			//-APPLY INPUT BINDINGS
			foreach (var window in e.Windows)
			{
				ApplyInputBindings(window);
			}
		}

		#endregion
		#region UI COMMANDS

		/// <summary>
		/// Reached through Ctrl+Shift+F via SelectFindCommand.
		/// </summary>
		void OnSelectFind()
		{
			ribbonBar.SelectFind();
		}

		#endregion
		#region DRAG/DROP MANAGEMENT

		/// <summary>
		/// Leaves the effect unchanged for drops made only of .pdl files and sets None otherwise,
		/// including when reading the drop data throws.
		/// </summary>
		void OnFilesDragOver(FrameworkElement element, DragEventArgs e)
		{
			bool valid = false;

			try
			{
				//-CHECK VALIDITY
				if (DropManager.GetFileExplorerMultiDropInfo(e, out var fileOrDirectoryNames))
				{
					valid = AreDataLogFiles(fileOrDirectoryNames);
				}
			}
			catch
			{
				//-MEH
			}

			if (!valid)
			{
				e.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Marks the event handled for every all-.pdl drop, even when the open command refuses it;
		/// exceptions are swallowed so a bad drop leaves the view unchanged.
		/// </summary>
		void OnFilesDropped(FrameworkElement element, DragEventArgs e)
		{
			//-VALIDATE VIEW MODEL
			var viewModel = this.ViewModel;
			if (viewModel == null)
				return;

			try
			{
				if (DropManager.GetFileExplorerMultiDropInfo(e, out var fileOrDirectoryNames) && AreDataLogFiles(fileOrDirectoryNames))
				{
					if (viewModel.GplContext.Commands.DataLogFileOpenCommand.CanExecute(fileOrDirectoryNames))
					{
						viewModel.GplContext.Commands.DataLogFileOpenCommand.Execute(fileOrDirectoryNames);
					}
					e.Handled = true;
				}
			}
			catch
			{
				//-MEH: NO ACTION NEEDED
			}
		}

		/// <summary>
		/// True when no name has an extension other than .pdl, compared after ToLower. Example:
		/// {"a.PDL", "b.pdl"} gives true, {"a.pdl", "folder"} gives false, and an empty array gives
		/// true because Any finds nothing.
		/// </summary>
		bool AreDataLogFiles(string[] fileOrDirectoryNames)
		{
			return !fileOrDirectoryNames.Any(f => Path.GetExtension(f).ToLower() != ".pdl");
		}

		#endregion
		#region INPUT BINDING MANAGEMENT

		/// <summary>
		/// Applied to mainGrid on each DataContext change and to every opened dock window; returns
		/// early without a view model, since every binding needs its commands.
		/// </summary>
		void ApplyInputBindings(UIElement control)
		{
			//-GET VIEWMODEL
			var viewModel = this.ViewModel;
			if (viewModel == null)
				return;

			//-HELP 
			control.InputBindings.Add(new KeyBinding { Key = Key.F1, Command = viewModel.GeneralContext.Commands.OpenHelpFileCommand });

			//-SAVE PROJECT
			control.InputBindings.Add(new KeyBinding { Key = Key.S, Modifiers = ModifierKeys.Control, Command = viewModel.GplContext.Commands.SaveProjectCommand });
			// Ctrl+S saves the project and Ctrl+Shift+S the whole application.
			control.InputBindings.Add(new KeyBinding { Key = Key.S, Modifiers = ModifierKeys.Control | ModifierKeys.Shift, Command = viewModel.GeneralContext.Commands.SaveApplicationCommand });

			//-FIND
			control.InputBindings.Add(new KeyBinding { Key = Key.F, Modifiers = ModifierKeys.Control | ModifierKeys.Shift, Command = SelectFindCommand });

			//-LAYOUT (MAINTAIN LAYOUT HISTORY)
			var layoutIndexKeys = new[] {Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8};
			// CommandParameter is the zero-based index, so Ctrl+L then 1 selects layout 0 and
			// Ctrl+L then 8 selects layout 7.
			for (int index = 0; index < layoutIndexKeys.Length; index++)
			{
				control.InputBindings.Add(new MultiKeyBinding {Gesture = new MultiKeyGesture(ModifierKeys.Control, Key.L, layoutIndexKeys[index]), Command = viewModel.GeneralContext.Commands.SelectLayoutCommand, CommandParameter = index});
			}
		}

		#endregion
		#region LAYOUT MANAGEMENT

		/// <summary>
		/// Classic ribbon layout mode is reported as compact; the result also captures the dock
		/// site and the view model's ShowDataLogger flag, and is handed out through
		/// ViewModel.CurrentLayoutFactory.
		/// </summary>
		public LayoutData GetCurrentLayout()
		{
			//-GET RIBBON MODE
			bool ribbonCompact = (ribbonBar.ribbon.LayoutMode == RibbonLayoutMode.Classic);

			//-GET DOCKSITE LAYOUT
			return new LayoutData(dockSite, ribbonCompact, ViewModel.ShowDataLogger);
		}

		#endregion
		#region EDITOR MANAGEMENT

		/// <summary>
		/// Public entry point that closes every document window in the dock site in one call; tool
		/// windows are not included.
		/// </summary>
		public void CloseAllEditors()
		{
			//-CLOSE ALL EDITOR WINDOWS
			this.dockSite.CloseAllDocuments();
		}

		#endregion
	}
}
