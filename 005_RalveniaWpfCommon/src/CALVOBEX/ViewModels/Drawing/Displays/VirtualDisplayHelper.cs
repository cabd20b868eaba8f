/*
 * Keeps a drawing scene in step with one selected virtual display. It attaches to the display's
 * property and collection events and pushes the display's project-data links and resource links
 * into two sub-helpers, which build and remove scene objects. It raises OnUpdateCommands when the
 * selection or the content changes. Switching, refreshing and rebuilding are queued on a
 * background executor, while collection events go straight to the sub-helpers. The sub-helpers
 * report their scene work through callbacks that this class relays to its own delegate properties,
 * so the owner supplies the actual scene handling through those properties.
 */
using Ralvenia.Common.Communication.Cells.Fab.Positions;
using Ralvenia.Common.Communication.Cells.Fab.Types;
using Ralvenia.Common.Communication.Controllers.Command;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Navigation;
using Ralvenia.Common.Communication.Entities.Core.Events.Context;
using Ralvenia.Common.Communication.Entities.Core.Models.Comm.Control.Motion;
using Ralvenia.Common.Communication.Entities.Core.Models.Fab;
using Ralvenia.Common.Communication.Entities.Core.Models.Fab.Descriptors;
using Ralvenia.Common.Communication.Entities.Core.Models.Fab.Fields;
using Ralvenia.Common.Communication.Entities.Core.Models.Fab.Mvc.VPath;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Scripting.Projects.Logging;
using Ralvenia.Common.Communication.Scripting.Projects.Logging.Processors;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays {
	public class VirtualDisplayHelper : NotifierBase {
		private readonly ILogService logService;
		private readonly ILogSource logSource;
		private readonly IKinematicService kinematicService;
		private readonly ProjectManager projectManager;
		private readonly GpoDataManager gpoDataManager;
		private readonly IRobotDescriptorContext robotDescriptorContext;

		private readonly BackgroundExecutor backgroundExecutor;
		private readonly ProjectDataHelper projectDataHelper;
		private readonly ResourceLinkHelper resourceLinkHelper;

		/// <summary>
		/// The display currently attached: its events are subscribed and its links are in the
		/// scene. It is replaced only in InitializeSelectedState, and RebuildDisplay reuses it.
		/// </summary>
		private VirtualDisplay lastSelectedDisplay;

		#region MEMBERS
		public Action OnUpdateCommands { get; set; }
		public Action<VisualObjectBase[]> OnAddScene { get; set; }
		public Action<VisualObjectBase[]> OnRemoveScene { get; set; }
		public Action<Action> OnDrawingUpdate { get; set; }
		public Action<VirtualProjectDataLink> OnLocationDoubleClick { get; set; }
		public Action<VirtualResourceLink> OnResourceLinkDoubleClick { get; set; }
		#endregion

		#region CONSTRUCTION
		public VirtualDisplayHelper(ILogService logService, IKinematicService kinematicService, ProjectManager projectManager, GpoDataManager gpoDataManager, IRobotDescriptorContext robotDescriptorContext) {
			this.logService = logService;
			// This one log source is named for this class and shared with both sub-helpers.
			this.logSource = logService.GetLogSource("VirtualDisplayHelper");
			this.kinematicService = kinematicService;
			this.projectManager = projectManager;
			this.gpoDataManager = gpoDataManager;
			this.robotDescriptorContext = robotDescriptorContext;
			// Each forwarding lambda reads this class's property when it is invoked, not when it
			// is built, so handlers assigned after construction still reach the sub-helpers'
			// callbacks.
			this.projectDataHelper = new ProjectDataHelper(logSource, kinematicService, projectManager, gpoDataManager, robotDescriptorContext) {
				OnAddScene = (visualObjects) => { OnAddScene(visualObjects); },
				OnRemoveScene = (visualObjects) => { OnRemoveScene(visualObjects); },
				OnDrawingUpdate = (action) => { OnDrawingUpdate(action); },
				OnLocationDoubleClick = (visualObject) => { OnLocationDoubleClick(visualObject); } 
			};
			this.resourceLinkHelper = new ResourceLinkHelper(logSource) {
				OnAddScene = (visualObjects) => { OnAddScene(visualObjects); },
				OnRemoveScene = (visualObjects) => { OnRemoveScene(visualObjects); },
				OnResourceDoubleClick = (visualObject) => { OnResourceLinkDoubleClick(visualObject); },
			};
			this.backgroundExecutor = new BackgroundExecutor(logService);
			// Queuing is switched on for the executor that runs every ChangeDisplay,
			// RefreshDisplay and RebuildDisplay request.
			this.backgroundExecutor.EnableQueue = true;
		}
		#endregion

		#region MEMBERS
		public void ChangeDisplay(VirtualDisplay display) {
			BeginInvoke(() => {
				InitializeSelectedState(display);
			});
		}

		public void RefreshDisplay() {
			BeginInvoke(() => {
				RefreshDisplayInternal();
			});
		}

		/// <summary>
		/// The queued action reads lastSelectedDisplay when it runs, so it rebuilds whatever
		/// display is attached at that moment. That display is detached and cleared, then attached
		/// and added again. With no display attached, it only raises OnUpdateCommands.
		/// </summary>
		public void RebuildDisplay() {
			BeginInvoke(() => {
				InitializeSelectedState(lastSelectedDisplay);
			});
		}
		#endregion

		#region PRIVATE
		private void BeginInvoke(Action action) {
			backgroundExecutor.BeginInvoke(action);
		}

		private void InitializeSelectedState(VirtualDisplay display) {
			// Handlers are removed before the scene is cleared, so collection changes on the old
			// display no longer reach the sub-helpers; then the old display's links are removed
			// from the scene.
			if (lastSelectedDisplay != null) {
				lastSelectedDisplay.PropertyChanged -= SelectedDisplay_PropertyChanged;
				lastSelectedDisplay.ProjectData.CollectionChanged -= SelectedDisplayProjectData_CollectionChanged;
				lastSelectedDisplay.Resources.CollectionChanged -= Resources_CollectionChanged;
				projectDataHelper.RemoveFromScene(lastSelectedDisplay.ProjectData.ToArray());
				resourceLinkHelper.RemoveFromScene(lastSelectedDisplay.Resources.ToArray());
				lastSelectedDisplay = null;
			}

			// A null display leaves nothing attached, so ChangeDisplay(null) just clears the scene
			// and refreshes commands.
			lastSelectedDisplay = display;
			if(lastSelectedDisplay != null) {
				lastSelectedDisplay.PropertyChanged += SelectedDisplay_PropertyChanged;
				lastSelectedDisplay.ProjectData.CollectionChanged += SelectedDisplayProjectData_CollectionChanged;
				lastSelectedDisplay.Resources.CollectionChanged += Resources_CollectionChanged;
				projectDataHelper.AddToScene(lastSelectedDisplay.ProjectData.ToArray());
				resourceLinkHelper.AddToScene(lastSelectedDisplay.Resources.ToArray());
			}

			UpdateCommands();
		}

		private void RefreshDisplayInternal() {
			// Works on a local copy of the field and returns early when nothing is attached.
			VirtualDisplay display = lastSelectedDisplay;
			if (display == null) return;

			// Both refreshes run on every call because they are separate statements rather than a
			// short-circuit expression; commands update if either one reports a change.
			bool didUpdateLocations = projectDataHelper.RefreshDisplayInternal(display.ProjectData.ToArray());
			bool didUpdateResources = resourceLinkHelper.RefreshDisplayInternal(display.Resources.ToArray());

			if (didUpdateLocations || didUpdateResources) {
				UpdateCommands();
			}
		}

		private void SelectedDisplay_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// Only a change of the selected project-data link or resource link affects commands;
			// other property changes are dropped.
			if (e.PropertyName == nameof(VirtualDisplay.SelectedProjectDataLink) ||
				e.PropertyName == nameof(VirtualDisplay.SelectedResourceLink)) {
				UpdateCommands();
			}
		}

		private void SelectedDisplayProjectData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {

			// This handler runs on the thread that raised the event and calls the sub-helper
			// directly rather than through the background executor. Add and Remove pass just the
			// changed items, Reset clears every project-data object from the scene, and Replace
			// and Move cause no scene change.
			switch (e.Action) {
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				var addItems = e.NewItems.Cast<VirtualProjectDataLink>();
				projectDataHelper.AddToScene(addItems);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				var removedItems = e.OldItems.Cast<VirtualProjectDataLink>();
				projectDataHelper.RemoveFromScene(removedItems);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
				projectDataHelper.RemoveAllFromScene();
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
			case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
			default:
				break;
			}
		}

		/// <summary>
		/// Same handling as the project-data handler, applied to resource links through the
		/// resource sub-helper.
		/// </summary>
		private void Resources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {

			switch (e.Action) {
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				var addItems = e.NewItems.Cast<VirtualResourceLink>();
				resourceLinkHelper.AddToScene(addItems);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				var removedItems = e.OldItems.Cast<VirtualResourceLink>();
				resourceLinkHelper.RemoveFromScene(removedItems);
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
				resourceLinkHelper.RemoveAllFromScene();
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
			case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
			default:
				break;
			}
		}

		/// <summary>
		/// The null-conditional call lets this run when no owner has assigned a handler.
		/// </summary>
		private void UpdateCommands() {
			OnUpdateCommands?.Invoke();
		}
		#endregion
	}
}
