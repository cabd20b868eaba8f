/*
 * Backs an editor document that lists the motion objects and variables of one project file
 * (locations, profiles, reference and pallet frames, and integer, single, double and string
 * variables) and lets the user edit, teach and jog them. The constructor stores the injected
 * services and outer command handles, builds a GpoEditProperties over the file's data, subscribes
 * to controller, jog manager and data manager events, and then creates the commands. Each command
 * reads the current selection from Properties and routes its edits through GpoDataManager or an
 * outer command handle. Data manager events for this project and file are queued with BeginInvoke;
 * they update Properties, then save the file to cache and force a reparse. Initialize must be
 * called after construction to load the cached lines, and Dispose undoes the references and
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Vision.ViewModels.Commands;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects
{
    /// <summary>
    /// Represents the ViewModel object representing a motion object document.
    /// </summary>
    public class GplMotionObjectDocumentData : GplDocumentData
    {
        #region Constructors

        /// <summary>
        /// Properties must be assigned before InitializeCommands runs, because the command
        /// predicates and callbacks read it as soon as they are evaluated. The event subscriptions
        /// made here are matched one for one by the unsubscriptions in Dispose.
        /// </summary>
        public GplMotionObjectDocumentData(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService, INotificationService notificationService, IProjectCompilationHelper projectCompilationHelper, IRobotDescriptorContext robotDescriptorContext, ISelectedRobotService selectedRobotService, ControllerHelper controllerHelper, GplProject project, GplFile file, CurrentFindResults findResults, ExecutionState executionState, ICommand referencesFindAllCommand, ICommand referenceRenameAllCommand, ICommand watchWindowAddCommand,
            ICommand virtualDisplayAddCommand, ICommand teachVisionOffsetCommand, ICommand locateVisionTargetCommand, ICommand setToolCommand, ICommand deleteVariablesCommandHandle, Func<GplTransform> getCurrentOffsetFunction, Action<GplTransform> setCurrentOffsetFunction, ReferenceSettings referenceSettings, JogToManager jogToManager, GpoDataManager gpoDataManager, VisualDisplayDataManager visualDisplayDataManager)
            : base(project, file, findResults, executionState)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.notificationService = notificationService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.robotDescriptorContext = robotDescriptorContext;
            this.selectedRobotService = selectedRobotService;
            this.controllerHelper = controllerHelper;

            // These ICommand handles belong to other parts of the application. The commands built
            // in this class gather arguments from the current selection and execute these handles
            // with them.
            this.referencesFindAllCommandHandle = referencesFindAllCommand;
            this.referenceRenameAllCommandHandle = referenceRenameAllCommand;
            this.watchWindowAddCommandHandle = watchWindowAddCommand;
            this.virtualDisplayAddCommandHandle = virtualDisplayAddCommand;
            this.teachVisionOffsetCommandHandle = teachVisionOffsetCommand;
            this.locateVisionTargetCommandHandle = locateVisionTargetCommand;
            this.setToolCommandHandle = setToolCommand;
            this.deleteVariablesCommandHandle = deleteVariablesCommandHandle;
            // This getter and setter pair forms a value slot shared with the outer vision
            // commands. It is written before one of those commands runs and read back after it
            // finishes.
            this.getCurrentOffsetFunction = getCurrentOffsetFunction;
            this.setCurrentOffsetFunction = setCurrentOffsetFunction;
            this.referenceSettings = referenceSettings;
            this.jogToManager = jogToManager;
            this.gpoDataManager = gpoDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;

            // The Guid identifies this document's hold on the shared jog manager. Dispose hands
            // the same Guid back to RemoveReference.
            jogToManagerReference = jogToManager.GetReference();

            // UpdateCommandStates is passed in as a callback, so selection changes inside the
            // properties object re-evaluate every command and availability flag.
            Properties = new GpoEditProperties(languageService, gpoDataManager, Project, File, UpdateCommandStates);
            // A connection change affects the predicates that read controllerHelper.IsActive. A
            // jog manager change affects the jog status text and the straight-line setting.
            controllerHelper.ConnectionStateChanged += ControllerHelper_ConnectionStateChanged;
            jogToManager.PropertyChanged += JogToManager_PropertyChanged;

            // The data manager raises these events for any project and file. Each handler returns
            // early unless the event names this document's Project and File.
            gpoDataManager.DataAdded += GpoDataManager_DataAdded;
            gpoDataManager.DataModified += GpoDataManager_DataModified;
            gpoDataManager.DataRemoved += GpoDataManager_DataRemoved;

            // Commands are created last because their lambdas capture Properties, the services and
            // the outer handles assigned above.
            InitializeCommands();
        }

        /// <summary>
        /// Creates every bindable command, each with a can-execute predicate. Each command's
        /// ErrorDetected event is sent to DisplayError, so an exception thrown by a handler is
        /// shown as a notification instead of escaping the command.
        /// </summary>
        private void InitializeCommands()
        {
            AddVariableCommand = new DelegateCommand(OnAddVariable, CanAddVariable);
            AddVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            CopyVariableCommand = new DelegateCommand(OnCopyVariable, CanCopyVariable);
            CopyVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            DeleteVariableCommand = new DelegateCommand(OnDeleteVariable, CanDeleteVariable);
            DeleteVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // Insertion needs exactly one selected element of an array variable. It is disabled
            // when the selection mixes array and non-array variables, and while the project is
            // running.
            InsertIndexVariableCommand = new DelegateCommand(OnInsertIndexVariable, () => Properties.CurrentSelections.Length == 1 && !Properties.AreArrayAndNonArrayVariablesSelected && Properties.IsArrayVariable && IsProjectNotRunning);
            InsertIndexVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // Add and delete index accept multi-selection, as long as every selected variable is
            // an array. Both are disabled while the project runs.
            AddIndexVariableCommand = new DelegateCommand(OnAddIndexVariable, () => Properties.IsArrayVariable && !Properties.AreArrayAndNonArrayVariablesSelected && IsProjectNotRunning);
            AddIndexVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            DeleteIndexVariableCommand = new DelegateCommand(OnDeleteIndexVariable, () => Properties.IsArrayVariable && !Properties.AreArrayAndNonArrayVariablesSelected && IsProjectNotRunning);
            DeleteIndexVariableCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // RecordHereCommand receives the controller and robot services along with the
            // availability check. It passes a transform and a joint position to OnRecordHere.
            RecordHereCommand = new RecordHereCommand(logService, controllerHelper, selectedRobotService, robotDescriptorContext, () => CanRecordHere, OnRecordHere);
            RecordHereCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // Both vision commands act only through the outer handles and the shared offset slot.
            // Their availability also depends on the controller being active.
            TeachVisionOffsetCommand = new DelegateCommand(OnTeachVisionOffset, () => CanTeachVisionOffset);
            TeachVisionOffsetCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            LocateVisionTargetCommand = new DelegateCommand(OnLocateVisionTarget, () => CanLocateVisionTarget);
            LocateVisionTargetCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // The three-point frame command gets GetVisionTarget, so it can obtain a
            // vision-located transform through the same offset slot. It writes its result back
            // through OnTeachFrame.
            TeachThreePointFrameCommand = new TeachThreePointFrameCommand(calvoBexPromptService, visualDisplayDataManager, () => Project, GetVisionTarget, () => CanTeachFrame, OnTeachFrame);
            TeachThreePointFrameCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            TeachToolCommand = new TeachToolCommand(calvoBexPromptService, visualDisplayDataManager, () => Project, () => CanTeachTool, OnTeachTool);
            TeachToolCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // The pallet frame and the project data are supplied through lambdas. The command
            // therefore reads the selection at execution time, not at construction, and passes the
            // locations it creates to OnTeachPallet.
            TeachPalletCommand = new TeachPalletCommand(calvoBexPromptService, visualDisplayDataManager, () => Project, () => CanTeachPallet, () => Properties.SelectedPalletFrame, () => Properties.ProjectData, OnTeachPallet);
            TeachPalletCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // The argument says whether the command may run while the project is running. Find
            // passes true, so it stays available at runtime. Rename passes false below, so it is
            // blocked while the project runs.
            FindGpoReferenceCommand = new DelegateCommand(OnFindGpoReference, () => CanFindGpoReference(true));
            FindGpoReferenceCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            RenameGpoAllReferenceCommand = new DelegateCommand(OnRenameGpoAllReference, () => CanFindGpoReference(false));
            RenameGpoAllReferenceCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            WatchWindowAddCommand = new DelegateCommand(OnWatchWindowAdd, CanWatchWindowAdd);
            WatchWindowAddCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            VisualizerAddCommand = new DelegateCommand(OnVisualizerAdd, CanVisualizerAdd);
            VisualizerAddCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            SetRobotToolCommand = new DelegateCommand(OnSetRobotTool, () => CanSetRobotTool);
            SetRobotToolCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // JogTo and JogAbove share one availability flag. JogStop has no predicate, so it can
            // always execute and stopping is never blocked by the selection.
            JogToCommand = new DelegateCommand(OnJogTo, () => IsJogToModeAvailable);
            JogToCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            JogAboveCommand = new DelegateCommand(OnJogAbove, () => IsJogToModeAvailable);
            JogAboveCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };
            JogStopCommand = new DelegateCommand(OnJogStop);
            JogStopCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            // Each UpdateLocationPropertiesCommand receives the selected locations and a
            // multi-selection flag, plus a lambda that copies one property from the source s to a
            // target l. The five commands differ only in which property that lambda copies.
            UpdateLocationTypeCommand = new UpdateLocationPropertiesCommand(() => Properties.SelectedLocations, () => Properties.AreMultipleLocationsSelected, (s, l) =>
            {
                l.Type = s.Type;
            });
            UpdateLocationTypeCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            UpdateLocationConfigurationCommand = new UpdateLocationPropertiesCommand(() => Properties.SelectedLocations, () => Properties.AreMultipleLocationsSelected, (s, l) =>
            {
                l.Config = s.Config;
            });
            UpdateLocationConfigurationCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            UpdateLocationZWorldCommand = new UpdateLocationPropertiesCommand(() => Properties.SelectedLocations, () => Properties.AreMultipleLocationsSelected, (s, l) =>
            {
                l.ZWorld = s.ZWorld;
            });
            UpdateLocationZWorldCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            UpdateLocationZClearanceCommand = new UpdateLocationPropertiesCommand(() => Properties.SelectedLocations, () => Properties.AreMultipleLocationsSelected, (s, l) =>
            {
                l.ZClearance = s.ZClearance;
            });
            UpdateLocationZClearanceCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };

            UpdateLocationRefFrameCommand = new UpdateLocationPropertiesCommand(() => Properties.SelectedLocations, () => Properties.AreMultipleLocationsSelected, (s, l) =>
            {
                l.RefFrame = s.RefFrame;
            });
            UpdateLocationRefFrameCommand.ErrorDetected += (sender, ex) =>
            {
                DisplayError(ex);
            };
        }

        /// <summary>
        /// Called from many places, including the Properties callback. That callback can fire while
        /// InitializeCommands is still creating the commands, so the null-conditional calls are
        /// needed.
        /// </summary>
        private void UpdateCommandStates()
        {
            // Each RaiseCanExecuteChanged makes bound controls query the command's predicate again
            // against the current selection, run state and connection.
            AddVariableCommand?.RaiseCanExecuteChanged();
            CopyVariableCommand?.RaiseCanExecuteChanged();
            DeleteVariableCommand?.RaiseCanExecuteChanged();
            InsertIndexVariableCommand?.RaiseCanExecuteChanged();
            AddIndexVariableCommand?.RaiseCanExecuteChanged();
            DeleteIndexVariableCommand?.RaiseCanExecuteChanged();
            RecordHereCommand?.RaiseCanExecuteChanged();
            TeachVisionOffsetCommand?.RaiseCanExecuteChanged();
            LocateVisionTargetCommand?.RaiseCanExecuteChanged();
            TeachThreePointFrameCommand?.RaiseCanExecuteChanged();
            TeachToolCommand?.RaiseCanExecuteChanged();
            TeachPalletCommand?.RaiseCanExecuteChanged();
            FindGpoReferenceCommand?.RaiseCanExecuteChanged();
            RenameGpoAllReferenceCommand?.RaiseCanExecuteChanged();
            WatchWindowAddCommand?.RaiseCanExecuteChanged();
            VisualizerAddCommand?.RaiseCanExecuteChanged();
            SetRobotToolCommand?.RaiseCanExecuteChanged();
            JogToCommand?.RaiseCanExecuteChanged();
            JogAboveCommand?.RaiseCanExecuteChanged();
            JogStopCommand?.RaiseCanExecuteChanged();
            UpdateLocationTypeCommand?.RaiseCanExecuteChanged();
            UpdateLocationConfigurationCommand?.RaiseCanExecuteChanged();
            UpdateLocationZWorldCommand?.RaiseCanExecuteChanged();
            UpdateLocationZClearanceCommand?.RaiseCanExecuteChanged();
            UpdateLocationRefFrameCommand?.RaiseCanExecuteChanged();

            // The computed Can* flags and the jog flag have no backing fields that notify. They
            // are raised by name here so that bindings showing or hiding the helper buttons
            // re-read them.
            OnPropertyChanged(nameof(CanRecordHere));
            OnPropertyChanged(nameof(CanTeachVisionOffset));
            OnPropertyChanged(nameof(CanLocateVisionTarget));
            OnPropertyChanged(nameof(CanTeachFrame));
            OnPropertyChanged(nameof(CanTeachTool));
            OnPropertyChanged(nameof(CanTeachPallet));
            OnPropertyChanged(nameof(CanSetRobotTool));
            OnPropertyChanged(nameof(AnyProcessHelpersAvailable));
            OnPropertyChanged(nameof(IsJogToModeAvailable));

            // Properties is refreshed after every command state has been raised. The
            // null-conditional also covers a call made before Properties is assigned.
            Properties?.Refresh();
        }

        //================================================================//
        // Record Here Command
        //-----------------------------------------------------------------

        private void OnRecordHere(GplTransform transform, GplJointPosition jointPosition)
        {
            // Any failure while recording, including a failed relative-location computation, is
            // shown through the notification service instead of propagating to RecordHereCommand.
            try
            {
                OnRecordPosition(transform, jointPosition);
            }
            catch (Exception ex)
            {
                notificationService.DisplayError(ex, true);
            }
        }

        /// <summary>
        /// Writes a captured robot position into the selected item. For an Angles location it
        /// stores the joint position. For other location types it converts the world transform into
        /// a position relative to that location's frame. For a reference or pallet frame it
        /// delegates to OnTeachFrame, and for any other category it does nothing.
        /// </summary>
        private void OnRecordPosition(GplTransform transform, GplJointPosition jointPosition)
        {
            // If location is selected, overwrite selected location with W~ position
            if (Properties.IsLocationCategorySelected)
            {
                // The as-cast gives null when the selection is not a LocationData. In that case
                // nothing is written, and the return below still skips the frame branch.
                LocationData selectedLocation = Properties.SelectedLocation as LocationData;
                if (selectedLocation != null)
                {
                    if (selectedLocation.Type == LocationType.Angles)
                    {
                        // OnLocateVisionTarget passes a null joint position, which leaves an
                        // Angles location unchanged.
                        if (jointPosition != null) selectedLocation.JointPosition = jointPosition;
                    }
                    else
                    {
                        // LocationTeachUtils is built over all of the project data, so it can look
                        // up other objects when it makes the transform relative to the selected
                        // location.
                        var locationUtils = new LocationTeachUtils(Properties.ProjectData);
                        var teachStatus = locationUtils.GetRelativeLocation(selectedLocation, transform,
                            out var relativePosition);
                        // A non-success status becomes a localized exception message. The
                        // assignment below is skipped, so the location keeps its previous value.
                        if (teachStatus != LocationTeachStatus.Success)
                            throw new InvalidOperationException(languageService.GetLanguageText(teachStatus));

                        selectedLocation.CartesianLocation = relativePosition;
                    }
                }
                // This return keeps a location selection from also reaching the frame branch.
                return;
            }

            // If frame is selected, overwrite selected frame
            if (Properties.IsReferenceFrameCategorySelected || Properties.IsPalletFrameCategorySelected)
            {
                OnTeachFrame(transform);
            }
        }

        /// <summary>
        /// Converts a world transform into an offset relative to the selected reference or pallet
        /// frame. The reference frame category is checked first. Errors are reported here and not
        /// rethrown, so OnRecordPosition and TeachThreePointFrameCommand never see an exception
        /// from this method.
        /// </summary>
        private void OnTeachFrame(GplTransform transform)
        {
            if (!Properties.IsReferenceFrameCategorySelected && !Properties.IsPalletFrameCategorySelected)
                return;

            var selectedFrame = Properties.IsReferenceFrameCategorySelected
                ? Properties.SelectedReferenceFrame as FrameData
                : Properties.SelectedPalletFrame as FrameData;

            if (selectedFrame != null)
            {
                try
                {
                    var locationUtils = new LocationTeachUtils(Properties.ProjectData);
                    var teachStatus = locationUtils.GetRelativeLocation(selectedFrame, transform,
                        out var relativePosition);

                    if (teachStatus != LocationTeachStatus.Success)
                        throw new InvalidOperationException(languageService.GetLanguageText(teachStatus));
                    selectedFrame.Offset = relativePosition;
                }
                catch (Exception ex)
                {
                    notificationService.DisplayError(ex, true);
                }
            }
        }

        /// <summary>
        /// CanTeachTool enables this only for a single Cartesian location with an empty RefFrame.
        /// The transform is stored exactly as given, with no relative conversion.
        /// </summary>
        private void OnTeachTool(GplTransform transform)
        {
            var selectedLocation = Properties.SelectedLocation as LocationData;
            if (selectedLocation != null)
            {
                selectedLocation.CartesianLocation = transform;
            }
        }

        /// <summary>
        /// The locations are added through the data manager. Its DataAdded event then shows them in
        /// the listing and triggers a save and reparse.
        /// </summary>
        private void OnTeachPallet(LocationData[] createdLocations)
        {
            // Add Created Locations to GPO document
            gpoDataManager.AddData(Project, File, createdLocations);
        }

        //================================================================//
        // Jog Command
        //-----------------------------------------------------------------

        private void OnJogTo()
        {
            // OnJogInitialize runs first so the robot, destination and resolved position are set
            // before motion starts. If it throws, JogStart is never reached and the error goes to
            // DisplayError.
            OnJogInitialize();
            jogToManager.JogStart();
        }

        private void OnJogAbove()
        {
            OnJogInitialize();
            jogToManager.JogAboveStart();
        }

        /// <summary>
        /// Prepares the shared jog manager for the selected location: the robot number, the
        /// destination and, for a Cartesian location, the resolved position. If no location is
        /// selected it returns without changing the manager.
        /// </summary>
        private void OnJogInitialize()
        {
            if (!(Properties.IsLocationCategorySelected && Properties.CurrentSelection is LocationData selectedLocation)) return;

            jogToManager.RobotNumber = selectedRobotService.SelectedRobot;
            jogToManager.Destination = selectedLocation;

            // Only Cartesian locations are resolved. An Angles location sets no
            // ResolvedCartesianPosition here.
            if (selectedLocation.Type == LocationType.Cartesian)
            {
                var locationUtils = new LocationTeachUtils(Properties.ProjectData);
                var status = locationUtils.ResolvePosition(selectedLocation, out var position);
                if (status != LocationTeachStatus.Success)
                    throw new InvalidOperationException(languageService.GetLanguageText(status));
                jogToManager.ResolvedCartesianPosition = position;
            }

            // Enable is called only after every target value has been set.
            jogToManager.Enable();
        }

        private void OnJogStop()
        {
            jogToManager.JogStop();
        }

        //================================================================//
        // Delete/Add/Insert Variable Command
        //-----------------------------------------------------------------

        private bool CanDeleteVariable()
        {
            // Delete is blocked only for a mixed selection of array and non-array variables. It
            // does not depend on the run state.
            return !Properties.AreArrayAndNonArrayVariablesSelected;
        }

        private void OnDeleteVariable()
        {
            // The outer delete handle receives the whole selection together with the project and
            // file.
            DeleteGpoVariableArguments arguments = new DeleteGpoVariableArguments(Properties.CurrentSelections, Project, File);
            deleteVariablesCommandHandle.Execute(arguments);
        }

        private bool CanAddVariable()
        {
            // Adding is disabled when the all-variables category is selected, because
            // CreateNewItem needs a concrete category to choose a type.
            return !Properties.IsAllVariableCategorySelected && IsProjectNotRunning;
        }

        /// <summary>
        /// Prompts for a name and an array shape, and rejects any name already present in the
        /// project data. It creates one item, or depth + 1 array elements, of the selected
        /// category, adds them and selects the first one.
        /// </summary>
        private void OnAddVariable()
        {
            string name = String.Empty;
            // The name starts empty and comes back through ref. A false result ends the command
            // with nothing created.
            if (calvoBexPromptService.ShowCreateNewVariableUI(true, false, ref name, out bool isArray, out int depth) == false) return;

            //ask if the variable already exists
            if (Properties.ProjectData.Any(pd => pd.Name == name))
            {
                calvoBexPromptService.NotifyVariableExists(Project, name);
                return;
            }

            // Example: isArray true with depth 2 gives three items, all with the same name and
            // with Index values 0, 1 and 2.
            GplProjectData[] createdItems = CreateNewItems(Properties.SelectedCategory, name, isArray, depth);
            gpoDataManager.AddData(Project, File, createdItems);

            // The first item is the one with Index 0. Selecting it by name highlights the new
            // variable.
            GplProjectData first = createdItems.FirstOrDefault();
            if (first != null)
            {
                Properties.SelectVariable(first.Name);
            }
        }

        private bool CanCopyVariable()
        {
            return Properties.CurrentSelections.Length == 1 && IsProjectNotRunning;
        }

        private void OnCopyVariable()
        {
            // Only the first selection is used. CanCopyVariable already requires exactly one.
            GplProjectData selection = Properties.CurrentSelections.FirstOrDefault();
            if (selection == null) return;

            // The suggested name is built from the source name with an underscore separator, using
            // a predicate that reports a clash with an existing name. The user may edit the
            // suggestion, so the clash check after the prompt is still needed.
            string name = Ralvenia.Common.Core.Util.NameGeneratorUtil.Generate(selection.Name, "_",
                String.Empty, n => Properties.ProjectData.Any(pd => pd.Name == n), false);
            // Both out values are discarded because the array shape comes from the source
            // variable, not from the prompt.
            if (calvoBexPromptService.ShowCreateNewVariableUI(false, false, ref name, out _, out _) == false) return;

            //ask if the variable already exists
            if (Properties.ProjectData.Any(pd => pd.Name == name))
            {
                calvoBexPromptService.NotifyVariableExists(Project, name);
                return;
            }

            GplProjectData[] itemsToCopy;
            // For an array, every element with the same name and the same runtime type is
            // collected, so all of its elements are copied under the new name.
            if (selection.IsArray == false) itemsToCopy = new[] { selection };
            else itemsToCopy = Properties.ProjectData.Where(d => d.GetType() == selection.GetType() && d.Name == selection.Name).ToArray();

            GplProjectData[] createdItems = CopyItems(itemsToCopy, name);
            gpoDataManager.AddData(Project, File, createdItems);
        }


        private GplProjectData[] CreateNewItems(MotionObjectCategories category, string name, bool isArray, int depth)
        {
            List<GplProjectData> items = new List<GplProjectData>();
            // depth is treated as the highest index. For example, depth 4 gives 5 elements with
            // indices 0 to 4. A non-array gets a single item with Index 0.
            int count = isArray ? depth + 1 : 1;
            for (int i = 0; i < count; i++)
            {
                GplProjectData newItem = CreateNewItem(category, name);
                newItem.IsArray = isArray;
                newItem.Index = i;
                items.Add(newItem);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Maps the category to a concrete data type and an optional initializer. New locations
        /// start as Cartesian, and new frames get the frame type of their category. Profiles and
        /// variables need no initializer.
        /// </summary>
        private GplProjectData CreateNewItem(MotionObjectCategories category, string name)
        {
            Action<GplProjectData> initializeFunction = null;
            Type newPersistedType = null;
            switch (category)
            {
                case MotionObjectCategories.Locations:
                    initializeFunction = l => { ((LocationData)l).Type = LocationType.Cartesian; };
                    newPersistedType = typeof(LocationData);
                    break;
                case MotionObjectCategories.Profiles:
                    newPersistedType = typeof(ProfileData);
                    break;
                case MotionObjectCategories.ReferenceFrames:
                    initializeFunction = f => { ((FrameData)f).FrameType = FrameType.RefFrame; };
                    newPersistedType = typeof(FrameData);
                    break;
                case MotionObjectCategories.PalletFrames:
                    initializeFunction = f => { ((FrameData)f).FrameType = FrameType.PalletFrame; };
                    newPersistedType = typeof(FrameData);
                    break;
                case MotionObjectCategories.IntegerVariables:
                    newPersistedType = typeof(IntegerVariableData);
                    break;
                case MotionObjectCategories.SingleVariables:
                    newPersistedType = typeof(SingleVariableData);
                    break;
                case MotionObjectCategories.DoubleVariables:
                    newPersistedType = typeof(DoubleVariableData);
                    break;
                case MotionObjectCategories.StringVariables:
                    newPersistedType = typeof(StringVariableData);
                    break;
            }

            // Activator.CreateInstance needs a public constructor on the chosen type that accepts
            // the file name as its single string argument. The name is assigned before the
            // initializer runs.
            GplProjectData newItem = (GplProjectData) Activator.CreateInstance(newPersistedType, File.Name);
            newItem.Name = name;
            initializeFunction?.Invoke(newItem);
            return newItem;
        }

        /// <summary>
        /// Copies each item with its type's copy constructor and gives the copy the new name. An
        /// item whose type matches none of the cases is skipped, so the result can be shorter than
        /// the input.
        /// </summary>
        private GplProjectData[] CopyItems(GplProjectData[] itemsToCopy, string newName)
        {
            List<GplProjectData> items = new List<GplProjectData>();
            foreach (GplProjectData item in itemsToCopy)
            {
                GplProjectData itemCopy = null;
                switch (item)
                {
                    case FrameData frame:
                        itemCopy = new FrameData(frame);
                        break;
                    case LocationData location:
                        itemCopy = new LocationData(location);
                        break;
                    case ProfileData profile:
                        itemCopy = new ProfileData(profile);
                        break;
                    case DoubleVariableData doubleVariable:
                        itemCopy = new DoubleVariableData(doubleVariable);
                        break;
                    case IntegerVariableData integerVariable:
                        itemCopy = new IntegerVariableData(integerVariable);
                        break;
                    case SingleVariableData singleVariable:
                        itemCopy = new SingleVariableData(singleVariable);
                        break;
                    case StringVariableData stringVariable:
                        itemCopy = new StringVariableData(stringVariable);
                        break;
                }

                if (itemCopy != null)
                {
                    itemCopy.Name = newName;
                    items.Add(itemCopy);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Creates a new array element whose Index is one less than the selected element's Index.
        /// The data manager receives it together with the selection's position in the project data
        /// array. For example, selecting index 3 at project position 10 inserts an element with
        /// index 2 at position 10.
        /// </summary>
        private void OnInsertIndexVariable()
        {
            GplProjectData currentSelection = Properties.CurrentSelection;
            if (currentSelection == null || !currentSelection.IsArray) return;

            MotionObjectCategories selectedCategory = Properties.SelectedCategory;
            // selectedIndex only confirms that the selection appears in the current category
            // listing. A missing entry in either list stops the command.
            int selectedIndex = Properties.GetCategoryListing(selectedCategory).IndexOf(currentSelection);
            int projectDataIndex = Array.IndexOf(Properties.ProjectData, currentSelection);

            if (selectedIndex < 0 || projectDataIndex < 0) return;

            GplProjectData newItem = CreateNewItem(selectedCategory, currentSelection.Name);
            newItem.IsArray = true;
            newItem.Index = currentSelection.Index - 1;

            gpoDataManager.InsertArrayData(Project, File, projectDataIndex, newItem);
        }

        /// <summary>
        /// Appends an element after the highest existing index with the same name in the category.
        /// For example, indices 0, 1 and 4 give a new index of 5, and the gaps stay unfilled.
        /// </summary>
        private void OnAddIndexVariable()
        {
            GplProjectData currentSelection = Properties.CurrentSelection;
            if (currentSelection == null || !currentSelection.IsArray) return;

            MotionObjectCategories selectedCategory = Properties.SelectedCategory;
            GplProjectData lastSelection = Properties.GetCategoryListing(selectedCategory)
                .Where(i => i.Name == currentSelection.Name)
                .OrderBy(i => i.Index)
                .LastOrDefault();

            if (lastSelection == null) return;

            GplProjectData newItem = CreateNewItem(selectedCategory, currentSelection.Name);
            newItem.IsArray = true;
            newItem.Index = lastSelection.Index + 1;

            gpoDataManager.AddData(Project, File, newItem);
        }

        private void OnDeleteIndexVariable()
        {
            // Uses the same outer delete handle as OnDeleteVariable but passes
            // DeleteGpoIndexVariableArguments, so the handle receives the index-deletion
            // arguments.
            DeleteGpoIndexVariableArguments arguments = new DeleteGpoIndexVariableArguments(Properties.CurrentSelections, Project, File);
            deleteVariablesCommandHandle.Execute(arguments);
        }

        //================================================================//
        // Teach Vision Offset Command
        //-----------------------------------------------------------------

        private void OnTeachVisionOffset()
        {
            if (!(Properties.SelectedLocation is LocationData selectedLocation)) return;

            // The shared slot is loaded with the location's current Cartesian value, the outer
            // vision command runs, and whatever the command leaves in the slot is written back. If
            // the command leaves the slot unchanged, the location keeps the same value.
            setCurrentOffsetFunction(selectedLocation.CartesianLocation);
            VisionLocationCommandParameters teachVisionArguments = new VisionLocationCommandParameters(Properties.ProjectData);
            teachVisionOffsetCommandHandle.Execute(teachVisionArguments);
            selectedLocation.CartesianLocation = getCurrentOffsetFunction();
        }

        private GplTransform GetVisionTarget()
        {
            // The slot is cleared first, so a null result means the locate command left no target
            // instead of returning a stale earlier value.
            setCurrentOffsetFunction(null);
            VisionLocationCommandParameters locateVisionArguments = new VisionLocationCommandParameters(Properties.ProjectData);
            locateVisionTargetCommandHandle.Execute(locateVisionArguments);

            return getCurrentOffsetFunction();
        }

        private void OnLocateVisionTarget()
        {
            // A null target ends the command. Otherwise the target is recorded the same way as
            // Record Here, with null joints.
            var visionTarget = GetVisionTarget();
            if (visionTarget == null) return;
            OnRecordPosition(visionTarget, null);
        }

        //================================================================//
        // Find/Rename References Command
        //-----------------------------------------------------------------

        private bool CanFindGpoReference(bool canExecuteInRuntime)
        {
            // Both find and rename require exactly one selected item. Only rename additionally
            // checks the run state.
            if (Properties.CurrentSelections.Length != 1) return false;

            if (canExecuteInRuntime == false)
            {
                if (IsProjectRunning) return false;
            }

            return true;
        }

        private void OnFindGpoReference()
        {
            GplProjectData currentSelection = Properties.CurrentSelection;
            if (currentSelection == null) return;

            // The variable name is stored in ReferenceSettings before the outer handle runs with a
            // null parameter, so the handle can only take its target from those settings.
            referenceSettings.UpdateSourceReferences(Project, File, currentSelection.Name);
            referencesFindAllCommandHandle.Execute(null);
        }

        private void OnRenameGpoAllReference()
        {
            GplProjectData currentSelection = Properties.CurrentSelection;
            if (currentSelection == null) return;

            referenceSettings.UpdateSourceReferences(Project, File, currentSelection.Name);
            referenceRenameAllCommandHandle.Execute(null);
        }

        //================================================================//
        // Watch Window Command
        //-----------------------------------------------------------------

        private bool CanWatchWindowAdd()
        {
            // Watching is offered only for projects whose Source is RemoteMemory, and only when an
            // item is selected.
            return Project.Source == ProjectSource.RemoteMemory &&  Properties.CurrentSelection != null;
        }

        private void OnWatchWindowAdd()
        {
            GplProjectData[] currentSelections = Properties.CurrentSelections;
            if (currentSelections == null) return;

            // The watch handle receives the whole selection array, not only the current item.
            watchWindowAddCommandHandle.Execute(currentSelections);
        }

        //================================================================//
        // Virtual Display Command
        //-----------------------------------------------------------------

        private bool CanVisualizerAdd()
        {
            // Only locations and frames can be shown in the visual display, and each needs a
            // selection of its own kind.
            return (Properties.IsLocationCategorySelected && Properties.SelectedLocation != null) ||
                   (Properties.IsPalletFrameCategorySelected && Properties.SelectedPalletFrame != null) ||
                   (Properties.IsReferenceFrameCategorySelected && Properties.SelectedReferenceFrame != null);
        }

        private void OnVisualizerAdd()
        {
            GplProjectData[] currentSelections = Properties.CurrentSelections;
            if (currentSelections == null) return;

            // Selections from any other category return before a drop descriptor is built for the
            // display handle.
            if (!Properties.IsLocationCategorySelected && !Properties.IsPalletFrameCategorySelected && !Properties.IsReferenceFrameCategorySelected)
                return;

            ProjectDataDropDescriptor arguments = new ProjectDataDropDescriptor(Project, File, currentSelections);
            virtualDisplayAddCommandHandle.Execute(arguments);
        }

        //================================================================//
        // Set Robot Options Command
        //-----------------------------------------------------------------

        private void OnSetRobotTool()
        {
            // Requires a selected Cartesian location. The resolved position, not the stored value,
            // is passed to the outer set-tool handle.
            if (!Properties.IsLocationCategorySelected || !(Properties.CurrentSelection is LocationData selectedLocation) || selectedLocation.Type != LocationType.Cartesian) return;

            var locationUtils = new LocationTeachUtils(Properties.ProjectData);
            var status = locationUtils.ResolvePosition(selectedLocation, out var resolvedPosition);
            if (status != LocationTeachStatus.Success)
                throw new InvalidOperationException(languageService.GetLanguageText(status));
            setToolCommandHandle.Execute(resolvedPosition);
        }

        //================================================================//
        // Data Manager methods
        //-----------------------------------------------------------------
        private void OnDataRemoved(GplProject project, GplFile gpoFile, GplProjectData projectData)
        {
            // Reached through a BeginInvoke in GpoDataManager_DataRemoved. It removes the item
            // from the display, then saves and reparses.
            Properties.OnDataRemoved(projectData);
            UpdateParseData();
        }

        private void OnDataAdded(GplProject project, GplFile gpoFile, GplProjectData[] projectData)
        {
            // OnDataAdded is already reached through a BeginInvoke in GpoDataManager_DataAdded.
            // This queues the display update and reparse a second time, so they run after any work
            // queued in between.
            Action action = () =>
            {
                Properties.AddProjectDataToDisplay(projectData);
                UpdateParseData();
            };
            BeginInvoke(action, false);
        }

        //================================================================//
        // Event Handlers
        //-----------------------------------------------------------------

        private void ControllerHelper_ConnectionStateChanged(bool isConnected)
        {
            // Controller connection changes flip the IsActive-based predicates, so all states are
            // refreshed through BeginInvoke.
            BeginInvoke(UpdateCommandStates, true);
        }

        private void JogToManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every jog manager property change refreshes the command states. For StatusMessage
            // and StraightLineMotion, the matching wrapper property is also raised, because the
            // bindings read those wrappers and not the manager itself.
            Action action = () =>
            {
                UpdateCommandStates();
                
                if (e.PropertyName == nameof(jogToManager.StatusMessage)) 
                    OnPropertyChanged(nameof(JogStatusMessage));
                if (e.PropertyName == nameof(jogToManager.StraightLineMotion)) 
                    OnPropertyChanged(nameof(JogStraightLineMotion));
            };
            BeginInvoke(action, true);
        }

        #region GPO Data Manager Events

        /// <summary>
        /// The project and file objects are compared with !=, and events for other projects or
        /// files are ignored.
        /// </summary>
        private void GpoDataManager_DataRemoved(GplProject project, GplFile gpoFile, GplProjectData projectData)
        {
            if (Project != project || File != gpoFile) return;
            BeginInvoke(() => OnDataRemoved(project, gpoFile, projectData), false);
        }

        private void GpoDataManager_DataModified(GplProject project, GplFile gpoFile, GplProjectData projectData,
            string propertyName)
        {
            if (Project != project || File != gpoFile) return;
            // Only changes to location properties used by the predicates refresh the command
            // states.
            if (propertyName == nameof(LocationData.Type) 
                || propertyName == nameof(LocationData.RefFrame) 
                || propertyName == nameof(LocationData.Config) 
                || propertyName == nameof(LocationData.ZWorld) 
                || propertyName == nameof(LocationData.ZClearance) 
                || propertyName == nameof(LocationData.Type))
            {
                BeginInvoke(UpdateCommandStates, false);
            }

            // A Name change triggers a save and reparse. Other property names cause no action
            // here.
            if (propertyName == nameof(GplProjectData.Name))
            {
                BeginInvoke(UpdateParseData, false);
            }
        }

        private void GpoDataManager_DataAdded(GplProject project, GplFile gpoFile, GplProjectData[] projectData)
        {
            // The added items are passed on unchanged to OnDataAdded through BeginInvoke.
            if (Project != project || File != gpoFile) return;
            BeginInvoke(() => OnDataAdded(project, gpoFile, projectData), false);
        }

        

        #endregion

        /// <summary>
        /// SaveToCache runs before ForceParse, so the parse starts only after the data manager has
        /// saved the file.
        /// </summary>
        private void UpdateParseData()
        {
            SaveToCache();
            projectCompilationHelper.ForceParse(Project, File);
        }

        /// <summary>
        /// Renames the variable through the data manager. DataModified is detached during the call,
        /// so any Name changes raised by the rename are not each handled here. One UpdateParseData
        /// is queued instead, and the finally block reattaches the handler even if RenameVariable
        /// throws.
        /// </summary>
        public void RenameVariables(ReferenceFindResult result, string newName)
        {
            string name = result.Reference.Name;
            gpoDataManager.DataModified -= GpoDataManager_DataModified;
            try
            {
                var renamed = gpoDataManager.RenameVariable(Project, File, name, newName);
                // Locations refer to frames by their RefFrame string, so the frame listings are
                // rebuilt when a renamed item is a frame.
                if (renamed.Any(ic => ic is FrameData))
                {
                    Properties.UpdateAllFrameListing();
                }
                BeginInvoke(UpdateParseData, false);
            }
            finally
            {
                gpoDataManager.DataModified += GpoDataManager_DataModified;
            }
        }

        /// <summary>
        /// Must be called after construction. It registers the file with the data manager (undone
        /// in Dispose), reads the working lines from the project's cache path, then initializes
        /// Properties. ReadAllLines throws if the cached file does not exist, and Properties is
        /// then left uninitialized.
        /// </summary>
        public void Initialize()
        {
            gpoDataManager.ReferenceFile(Project, File);
            string filePath = Path.Combine(Project.CachePath, File.Name);
            File.WorkingLines = System.IO.File.ReadAllLines(filePath);
            Properties.Initialize();
        }
        
        public void SaveToCache()
        {
            // Writes this file's current data through the data manager. UpdateParseData calls it
            // before every reparse.
            gpoDataManager.SaveFile(Project, File);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the edit properties of this document.
        /// </summary>
        public GpoEditProperties Properties { get; private set; }

        /// <summary>
        /// Gets the AddVariableCommand.
        /// </summary>
        public DelegateCommand AddVariableCommand { get; private set; }

        /// <summary>
        /// Gets the CopyVariableCommand.
        /// </summary>
        public DelegateCommand CopyVariableCommand { get; private set; }

        /// <summary>
        /// Gets the DeleteVariableCommand.
        /// </summary>
        public DelegateCommand DeleteVariableCommand { get; private set; }

        /// <summary>
        /// Gets the InsertIndexVariableCommand.
        /// </summary>
        public DelegateCommand InsertIndexVariableCommand { get; private set; }

        /// <summary>
        /// Gets the AddIndexVariableCommand.
        /// </summary>
        public DelegateCommand AddIndexVariableCommand { get; private set; }

        /// <summary>
        /// Gets the DeleteIndexVariableCommand.
        /// </summary>
        public DelegateCommand DeleteIndexVariableCommand { get; private set; }

        /// <summary>
        /// Gets whether any of the process helper commands are visible in this view.
        /// </summary>
        public bool AnyProcessHelpersAvailable => CanRecordHere || CanTeachVisionOffset ||
                                                  CanLocateVisionTarget || CanTeachFrame ||
                                                  CanTeachTool || CanTeachPallet || CanSetRobotTool;

        /// <summary>
        /// Gets whether the Record Here command is available.
        /// </summary>
        public bool CanRecordHere => !IsProjectRunning &&  Properties.CurrentSelections.Length == 1 && ((Properties.IsLocationCategorySelected && Properties.SelectedLocation != null) || (Properties.IsPalletFrameCategorySelected && Properties.SelectedPalletFrame != null) || (Properties.IsReferenceFrameCategorySelected && Properties.SelectedReferenceFrame != null));

        /// <summary>
        /// Gets the RecordHereCommand.
        /// </summary>
        public RecordHereCommand RecordHereCommand { get; private set; }

        /// <summary>
        /// Gets whether the Teach Vision Offset command is available.
        /// </summary>
        public bool CanTeachVisionOffset => Properties.SelectedLocation is LocationData && Properties.CurrentSelections.Length == 1 && Properties.IsLocationCategorySelected && controllerHelper.IsActive && IsProjectNotRunning;

        /// <summary>
        /// Gets the TeachVisionOffsetCommand.
        /// </summary>
        public DelegateCommand TeachVisionOffsetCommand { get; private set; }

        /// <summary>
        /// Gets whether the Locate Vision command is available.
        /// </summary>
        public bool CanLocateVisionTarget => controllerHelper.IsActive && !IsProjectRunning && Properties.CurrentSelections.Length == 1 && (Properties.IsLocationCategorySelected && Properties.SelectedLocation != null ? Properties.SelectedLocation is LocationData selectedLocation && selectedLocation.Type == LocationType.Cartesian : (Properties.IsPalletFrameCategorySelected && Properties.SelectedPalletFrame != null) || (Properties.IsReferenceFrameCategorySelected && Properties.SelectedReferenceFrame != null));

        /// <summary>
        /// Gets the LocateVisionTargetCommand.
        /// </summary>
        public DelegateCommand LocateVisionTargetCommand { get; private set; }

        /// <summary>
        /// Gets whether the Teach Frame commands are available.
        /// </summary>
        public bool CanTeachFrame => !IsProjectRunning && Properties.CurrentSelections.Length == 1 && ((Properties.IsPalletFrameCategorySelected && Properties.SelectedPalletFrame != null) || (Properties.IsReferenceFrameCategorySelected && Properties.SelectedReferenceFrame != null));

        /// <summary>
        /// Gets the TeachThreePointFrameCommand.
        /// </summary>
        public TeachThreePointFrameCommand TeachThreePointFrameCommand { get; private set; }

        /// <summary>
        /// Gets whether the Teach Tool command is available.
        /// </summary>
        public bool CanTeachTool => 
            Properties.SelectedCategory == MotionObjectCategories.Locations && 
            Properties.SelectedLocation is LocationData selectedLocation &&
            Properties.CurrentSelections.Length == 1 && 
            string.IsNullOrEmpty(selectedLocation.RefFrame) &&
            selectedLocation.Type == LocationType.Cartesian && IsProjectNotRunning;

        /// <summary>
        /// Gets the TeachToolCommand.
        /// </summary>
        public TeachToolCommand TeachToolCommand { get; private set; }

        /// <summary>
        /// Gets whether the Teach Pallet command is available.
        /// </summary>
        public bool CanTeachPallet => 
            Properties.SelectedCategory == MotionObjectCategories.PalletFrames && 
            Properties.SelectedPalletFrame is FrameData selectedFrame && 
            Properties.CurrentSelections.Length == 1 && 
            selectedFrame.FrameType == FrameType.PalletFrame && IsProjectNotRunning;

        /// <summary>
        /// Gets the TeachPalletCommand.
        /// </summary>
        public TeachPalletCommand TeachPalletCommand { get; private set; }

        /// <summary>
        /// Gets the FindGpoReferenceCommand.
        /// </summary>
        public DelegateCommand FindGpoReferenceCommand { get; private set; }

        /// <summary>
        /// Gets the RenameGpoAllReferenceCommand.
        /// </summary>
        public DelegateCommand RenameGpoAllReferenceCommand { get; private set; }

        /// <summary>
        /// Gets the WatchWindowAddCommand.
        /// </summary>
        public DelegateCommand WatchWindowAddCommand { get; private set; }

        /// <summary>
        /// Gets the VisualizerAddCommand.
        /// </summary>
        public DelegateCommand VisualizerAddCommand { get; private set; }

        /// <summary>
        /// Gets whether or not the Set Tool command can execute.
        /// </summary>
        public bool CanSetRobotTool =>
                    IsProjectNotRunning &&
                    Properties.CurrentSelections.Length == 1 &&
                    Properties.SelectedCategory == MotionObjectCategories.Locations &&
                    Properties.CurrentSelection is LocationData currentSelection &&
                    currentSelection.Type == LocationType.Cartesian &&
                    string.IsNullOrEmpty(currentSelection.RefFrame) &&
                    setToolCommandHandle.CanExecute(null);

        /// <summary>
        /// Gets the SetRobotToolCommand.
        /// </summary>
        public DelegateCommand SetRobotToolCommand { get; private set; }

        /// <summary>
        /// Gets whether the Jog To commands are available.
        /// </summary>
        public bool IsJogToModeAvailable => Properties.IsLocationCategorySelected && Properties.SelectedLocation != null;

        /// <summary>
        /// Gets or sets whether or not the jog is a straight line motion.
        /// </summary>
        public bool JogStraightLineMotion
        {
            // The value lives on the shared jog manager. Changes made elsewhere reach bindings
            // through JogToManager_PropertyChanged.
            get => jogToManager.StraightLineMotion;
            set => jogToManager.StraightLineMotion = value;
        }

        /// <summary>
        /// Gets the status message from jog to manager.
        /// </summary>
        public string JogStatusMessage => jogToManager.StatusMessage;

        /// <summary>
        /// Gets the JogTo command.
        /// </summary>
        public DelegateCommand JogToCommand { get; private set; }

        /// <summary>
        /// Gets the JogToAbove command.
        /// </summary>
        public DelegateCommand JogAboveCommand { get; private set; }

        /// <summary>
        /// Gets the JogStop command.
        /// </summary>
        public DelegateCommand JogStopCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateLocationTypeCommand.
        /// </summary>
        public UpdateLocationPropertiesCommand UpdateLocationTypeCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateLocationConfigurationCommand.
        /// </summary>
        public UpdateLocationPropertiesCommand UpdateLocationConfigurationCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateLocationZWorldCommand.
        /// </summary>
        public UpdateLocationPropertiesCommand UpdateLocationZWorldCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateLocationZClearanceCommand.
        /// </summary>
        public UpdateLocationPropertiesCommand UpdateLocationZClearanceCommand { get; private set; }

        /// <summary>
        /// Gets the UpdateLocationRefFrameCommand.
        /// </summary>
        public UpdateLocationPropertiesCommand UpdateLocationRefFrameCommand { get; private set; }

        #endregion

        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly INotificationService notificationService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly ControllerHelper controllerHelper;
        private readonly ICommand referencesFindAllCommandHandle;
        private readonly ICommand referenceRenameAllCommandHandle;
        private readonly ICommand watchWindowAddCommandHandle;
        private readonly ICommand virtualDisplayAddCommandHandle;
        private readonly ICommand teachVisionOffsetCommandHandle;
        private readonly ICommand locateVisionTargetCommandHandle;
        private readonly ICommand setToolCommandHandle;
        private readonly ICommand deleteVariablesCommandHandle;
        /// <summary>
        /// Together with setCurrentOffsetFunction, this is the offset slot shared with the outer
        /// vision commands, written before and read after they execute.
        /// </summary>
        private readonly Func<GplTransform> getCurrentOffsetFunction;
        private readonly Action<GplTransform> setCurrentOffsetFunction;
        private readonly ReferenceSettings referenceSettings;
        private readonly JogToManager jogToManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        /// <summary>
        /// Set once in the constructor and released in Dispose.
        /// </summary>
        private readonly Guid jogToManagerReference;

        #endregion

        #region Methods

        /// <summary>
        /// Shared target of every command's ErrorDetected handler, so all command failures are
        /// reported in the same way.
        /// </summary>
        private void DisplayError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        /// <summary>
        /// Reverses the constructor and Initialize: it releases the jog reference, dereferences the
        /// file and detaches every handler, so the shared managers stop calling into this document.
        /// This runs whatever the value of disposing, before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            jogToManager.RemoveReference(jogToManagerReference);
            gpoDataManager.DereferenceFile(Project, File);
            controllerHelper.ConnectionStateChanged -= ControllerHelper_ConnectionStateChanged;
            jogToManager.PropertyChanged -= JogToManager_PropertyChanged;

            gpoDataManager.DataAdded -= GpoDataManager_DataAdded;
            gpoDataManager.DataModified -= GpoDataManager_DataModified;
            gpoDataManager.DataRemoved -= GpoDataManager_DataRemoved;

            base.Dispose(disposing);
        }

        protected override void OnProjectRunStateChange()
        {
            // A run state change flips every IsProjectRunning and IsProjectNotRunning predicate,
            // so all states are refreshed synchronously.
            UpdateCommandStates();
        }

        #endregion
    }
}
