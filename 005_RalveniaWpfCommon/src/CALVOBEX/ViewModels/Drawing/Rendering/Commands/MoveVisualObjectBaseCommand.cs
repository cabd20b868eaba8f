/*
 * Toggle command that lets the user drag one selected location, frame or resource-link object in
 * the visualizer and writes the result back to its data. Executing flips the toggle; turning it on
 * picks the single eligible selected object, lets the subclass enable its manipulation flags,
 * caches its pose, resets the interaction mode and subscribes to its PropertyChanged. Each
 * Location change is converted with the kinematic offset, taught into LocationData or FrameData
 * and saved; a rejected pose snaps the drawing back to the last cached pose. Deselecting the
 * object or executing again unsubscribes and lets the subclass clear its flags.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public abstract class MoveVisualObjectBaseCommand : VisualizerToggleCommandBase
	{
		private readonly IKinematicService kinematicService;
		private readonly IRobotDescriptorContext robotDescriptorContext;
		private readonly GpoDataManager gpoDataManager;
		/// <summary>
		/// The object being manipulated while the toggle is on, or null when inactive; every update
		/// and cache method reads this field.
		/// </summary>
		private VisualObjectBase selectedVisualObject;
		/// <summary>
		/// Visual-space pose that RevertDrawingLocation restores; set on activation and after each
		/// accepted move.
		/// </summary>
		private GplTransform lastValidCartesianVisualizerLocation;
		public MoveVisualObjectBaseCommand(ILogService logService, ILanguageService languageService, IKinematicService kinematicService,
		                                   IVisualizerService visualizerService, IRobotDescriptorContext robotDescriptorContext,
										   GpoDataManager gpoDataManager)
			: base(logService, languageService, visualizerService)
		{
			this.kinematicService = kinematicService;
			this.robotDescriptorContext = robotDescriptorContext;
			this.gpoDataManager = gpoDataManager;
		}

		/// <summary>
		/// Available only when the kinematic service supports the robot and GetSelectedVisual finds
		/// exactly one eligible object.
		/// </summary>
		protected override void OnCheckAvailability()
		{
			RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
			IsAvailable = kinematicService.IsSupported(robotDescriptor) && IsVisualSelected();
		}
		protected override void OnExecute()
		{
			// Teardown always runs first, so toggling on twice or toggling off never leaves a
			// stale subscription or enabled flags.
			UnInitializeSelectedLocation();

			// Initialize our selected
			ToggleState = !ToggleState;
			// If no single eligible object is selected, selectedVisualObject stays null and
			// nothing is subscribed, although ToggleState still becomes true.
			if (ToggleState)
			{
				InitializeSelectedVisual();
			}
		}

		private void SelectedVisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Exceptions are logged rather than thrown because this runs from the visual object's
			// PropertyChanged event.
			try
			{
				if (e.PropertyName == nameof(VisualObjectBase.Location))
				{
					UpdateLocationFromVisual();
				}
				else if (e.PropertyName == nameof(VisualObjectBase.IsSelected))
				{
					// Any IsSelected notification, including reselecting, ends manipulation of
					// this object.
					UnInitializeSelectedLocation();
				}
			}
			catch (Exception ex)
			{
				Log(ex);
			}
		}
		private void InitializeSelectedVisual()
		{
			GetSelectedVisual(out VisualObjectBase visualObject);
			this.selectedVisualObject = visualObject;
			if (visualObject != null)
			{
				// The subclass enables its flags before the starting pose is cached.
				InitializeSelectedVisual(visualObject);
				// Caches the raw visual pose, so a move rejected right away reverts to where the
				// drag began.
				CacheInitialLocation();
				// Mode commands compare against this value, so any active one reads its toggle as
				// off on its next check.
				VisualizerService.InteractionMode = InteractionMode.None;
				// Subscribed only after the cache is set, so the first Location change always has
				// a pose to revert to.
				visualObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
			}
		}
		private void UnInitializeSelectedLocation()
		{
			// The field is cleared before unsubscribing and calling the subclass, so a re-entrant
			// call during teardown finds null and returns.
			VisualObjectBase visualObject = selectedVisualObject;
			if (visualObject != null)
			{
				selectedVisualObject = null;
				visualObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;
				UnInitializeSelectedVisual(visualObject);
			}
		}
		private void UpdateLocationFromVisual()
		{
			// Routes a Location change to the matching write-back; objects of any other type are
			// left where they were dragged.
			switch (selectedVisualObject)
			{
				case RobotLocationVisualObject robotLocationVisualObject:
					UpdateFromVisual(robotLocationVisualObject);
					break;
				case RobotFrameVisualObject robotFrameVisualObject:
					UpdateFromVisual(robotFrameVisualObject);
					break;
				case ResourceLinkVisualObject resourceLinkVisualObject:
					UpdateFromVisual(resourceLinkVisualObject);
					break;
				default:
					return;
			}
		}
		private void UpdateFromVisual(RobotLocationVisualObject robotLocationVisualObject)
		{
			VirtualProjectDataLink virtualProjectDataLink = robotLocationVisualObject?.LocationLink;
			VisualObjectBase visualObject = selectedVisualObject;
			// A missing link or selection returns without saving, leaving the drawing where it was
			// dragged.
			if (virtualProjectDataLink == null ||
				visualObject == null) return;
			// Only a GplProject, GplFile and LocationData combination is written; any other link
			// is ignored.
			if (!(virtualProjectDataLink.Project is GplProject gplProject &&
				virtualProjectDataLink.File is GplFile gplFile &&
				virtualProjectDataLink.ProjectData is LocationData locationData)) return;
			// Nothing is persisted unless gpoDataManager reports the file as active.
			if (!gpoDataManager.IsActive(gplProject, gplFile)) return;
			// Detached during the write-back so that RevertDrawingLocation setting Location is not
			// handled as a new move; reattached at the end.
			visualObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;
			GplTransform cartesianPosition = visualObject.Location;

			RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
			var baseTransform = robotDescriptorContext.BaseTransformation;
			var toolTransform = robotDescriptorContext.ToolTransformation;
			// Converts the drawn pose to the pose the kinematics work with;
			// CacheCurrentVisualLocation applies RemoveKinematicCartesianOffset for the reverse
			// direction.
			GplTransform actualLocation = kinematicService.AddKinematicCartesianOffset(robotDescriptor, cartesianPosition);

			// Joint locations store joint values, so the pose must be solved by ToJointPosition; a
			// pose with no solution snaps the drawing back.
			if (locationData.Type == LocationType.Joint)
			{
				if (robotDescriptorContext.ToJointPosition(actualLocation, out var jointPosition))
				{
					locationData.JointPosition = jointPosition;
					// The cache is refreshed before saving, rebuilt from the stored data rather
					// than the dragged pose.
					CacheCurrentLocation();
					gpoDataManager.SaveFile(gplProject, gplFile);
				}
				else
				{
					RevertDrawingLocation();
				}
			}
			else
			{
				// Other location types are taught through LocationTeachUtils against the file's
				// project data; any status other than Successful reverts.
				switch (new LocationTeachUtils(gpoDataManager.GetProjectData(gplProject, gplFile)).UpdatePosition(locationData, actualLocation))
				{
					case LocationTeachStatus.Successful:
						CacheCurrentLocation();
						gpoDataManager.SaveFile(gplProject, gplFile);
						break;
					default:
						RevertDrawingLocation();
						break;
				}
			}
			visualObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
		}
		/// <summary>
		/// Same flow as the location overload but for FrameData, which has no joint branch.
		/// </summary>
		private void UpdateFromVisual(RobotFrameVisualObject robotFrameVisualObject)
		{
			VirtualProjectDataLink virtualProjectDataLink = robotFrameVisualObject?.FrameLink;
			VisualObjectBase visualObject = selectedVisualObject;
			if (virtualProjectDataLink == null ||
				visualObject == null) return;
			if (!(virtualProjectDataLink.Project is GplProject gplProject &&
				virtualProjectDataLink.File is GplFile gplFile &&
				virtualProjectDataLink.ProjectData is FrameData frameData)) return;
			if (!gpoDataManager.IsActive(gplProject, gplFile)) return;
			visualObject.PropertyChanged -= SelectedVisualObject_PropertyChanged;
			GplTransform cartesianPosition = visualObject.Location;

			RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
			var baseTransform = robotDescriptorContext.BaseTransformation;
			var toolTransform = robotDescriptorContext.ToolTransformation;
			GplTransform actualCartesianLocation = kinematicService.AddKinematicCartesianOffset(robotDescriptor, cartesianPosition);
			switch (new LocationTeachUtils(gpoDataManager.GetProjectData(gplProject, gplFile)).UpdatePosition(frameData, actualCartesianLocation))
			{
				case LocationTeachStatus.Successful:
					CacheCurrentLocation();
					gpoDataManager.SaveFile(gplProject, gplFile);
					break;
				default:
					RevertDrawingLocation();
					break;
			}
			visualObject.PropertyChanged += SelectedVisualObject_PropertyChanged;
		}
		/// <summary>
		/// Resource links are copied straight across, with no kinematic offset, validation, save or
		/// revert.
		/// </summary>
		private void UpdateFromVisual(ResourceLinkVisualObject resourceLinkVisualObject)
		{
			resourceLinkVisualObject.ResourceLink.Position = resourceLinkVisualObject.Location;
		}
		/// <summary>
		/// Unlike CacheCurrentLocation, this copies the visual pose directly, so it works for any
		/// selected type.
		/// </summary>
		private void CacheInitialLocation()
		{
			switch (selectedVisualObject)
			{
				case null:
					break;
				default:
					lastValidCartesianVisualizerLocation = selectedVisualObject.Location;
					break;
			}
		}
		private void CacheCurrentLocation()
		{
			// Recomputes the revert pose from the data just stored; types other than these three
			// leave the cache unchanged.
			switch (selectedVisualObject)
			{
				case RobotLocationVisualObject robotLocationVisualObject:
					CacheCurrentVisualLocation(robotLocationVisualObject);
					break;
				case RobotFrameVisualObject robotFrameVisualObject:
					CacheCurrentVisualLocation(robotFrameVisualObject);
					break;
				case ResourceLinkVisualObject resourceLinkVisualObject:
					CacheCurrentVisualLocation(resourceLinkVisualObject);
					break;
			}
		}
		/// <summary>
		/// Inverse of the write-back: the stored joint values or resolved cartesian pose, minus the
		/// kinematic offset, give the visual pose; if conversion fails the previous cache is kept.
		/// </summary>
		private void CacheCurrentVisualLocation(RobotLocationVisualObject robotLocationVisualObject)
		{
			VirtualProjectDataLink virtualProjectDataLink = robotLocationVisualObject.LocationLink;
			if (!(virtualProjectDataLink.ProjectData is LocationData locationData &&
				virtualProjectDataLink.Project is GplProject gplProject &&
				virtualProjectDataLink.File is GplFile gplFile)) return;
			
			RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
			if (locationData.Type == LocationType.Joint)
			{
				if (!robotDescriptorContext.ToCartesianPosition(locationData.JointPosition, out var visualLocation)) return;
				lastValidCartesianVisualizerLocation = kinematicService.RemoveKinematicCartesianOffset(robotDescriptor, visualLocation);
			}
			else
			{
				if (new LocationTeachUtils(gpoDataManager.GetProjectData(gplProject, gplFile)).ResolvePosition(locationData, out var visualLocation) != LocationTeachStatus.Successful) return;
				lastValidCartesianVisualizerLocation = kinematicService.RemoveKinematicCartesianOffset(robotDescriptor, visualLocation);
			}
		}
		private void CacheCurrentVisualLocation(RobotFrameVisualObject robotFrameVisualObject)
		{
			VirtualProjectDataLink virtualProjectDataLink = robotFrameVisualObject.FrameLink;
			// Links whose data is not FrameData return early, leaving the cache unchanged.
			if (!(virtualProjectDataLink.ProjectData is FrameData frameData &&
				virtualProjectDataLink.Project is GplProject gplProject &&
				virtualProjectDataLink.File is GplFile gplFile)) return;
			RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;
			// Frames use the three-output ResolvePosition overload, keeping only the pose.
			if (new LocationTeachUtils(gpoDataManager.GetProjectData(gplProject, gplFile)).ResolvePosition(frameData, out var visualLocation, out _) != LocationTeachStatus.Successful) return;
			lastValidCartesianVisualizerLocation = kinematicService.RemoveKinematicCartesianOffset(robotDescriptor, visualLocation);
		}
		private void CacheCurrentVisualLocation(ResourceLinkVisualObject resourceLinkVisualObject)
		{
			lastValidCartesianVisualizerLocation = resourceLinkVisualObject.Location;
		}
		private void RevertDrawingLocation()
		{
			// Assigns a new GplTransform built from the cache rather than the cached instance, and
			// callers detach the handler before calling this so the assignment is not treated as a
			// move.
			selectedVisualObject.Location = new GplTransform(lastValidCartesianVisualizerLocation);
		}
		private bool IsVisualSelected()
		{
			return GetSelectedVisual(out VisualObjectBase _);
		}
		/// <summary>
		/// Picks one eligible object by priority: locations, then frames, then resource links;
		/// other selected types are ignored. Examples: one location plus one frame gives false; no
		/// locations, one frame and three resource links gives the frame; only one resource link
		/// gives it.
		/// </summary>
		private bool GetSelectedVisual(out VisualObjectBase visualObject)
		{
			var selectedLocations = VisualizerService.Scene.SelectedVisualObjects.Where(vo => vo is RobotLocationVisualObject).Cast<RobotLocationVisualObject>().ToArray();
			var selectedFrames = VisualizerService.Scene.SelectedVisualObjects.Where(vo => vo is RobotFrameVisualObject).Cast<RobotFrameVisualObject>().ToArray();
			var selectedResources = VisualizerService.Scene.SelectedVisualObjects.Where(vo => vo is ResourceLinkVisualObject).Cast<ResourceLinkVisualObject>().ToArray();
			visualObject = null;
			switch (selectedLocations.Any())
			{
				// Mixing locations and frames is never eligible.
				case true when selectedFrames.Any():
					return false;
				case true:
					// More than one of the winning kind yields null without falling back, so two
					// frames plus one resource link gives false.
					visualObject = selectedLocations.Length == 1 ? selectedLocations.First() : null;
					break;
				default:
					switch (selectedFrames.Any())
					{
						case true:
							visualObject = selectedFrames.Length == 1 ? selectedFrames.First() : null;
							break;
						default:
							if (selectedResources.Any())
							{
								visualObject = selectedResources.Length == 1 ? selectedResources.First() : null;
							}
							break;
					}
					break;
			}
			return visualObject != null;
		}
		/// <summary>
		/// Receives the chosen object to enable its manipulation flags; UnInitializeSelectedVisual
		/// must undo this because it runs whenever manipulation ends.
		/// </summary>
		protected abstract void InitializeSelectedVisual(VisualObjectBase visualObject);
		protected abstract void UnInitializeSelectedVisual(VisualObjectBase visualObject);
	}
}
