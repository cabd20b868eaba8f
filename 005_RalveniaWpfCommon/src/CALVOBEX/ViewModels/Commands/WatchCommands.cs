/*
 * Manages the monitoring watch list kept by MonitoringManager, which all three commands share.
 * DeleteAllFromWatchCommand removes every item. DeleteFromWatchCommand removes the top-level item
 * that owns the selected watch row. AddProjectDataToWatchCommand turns project data of a live
 * project into monitoring items, builds child items for pallet frames, profiles and locations, and
 * adds only the top-level items to the manager.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Controllers;
    using Ralvenia.Common.Communication.Managers.Execution;
    using Ralvenia.Common.Communication.Managers.Monitoring;
    using Ralvenia.Common.Communication.Managers.Monitoring.ProjectData;
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Communication.Managers.Projects.Variables;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Clears the whole watch list. It is enabled while MonitoringManager.Items has at least one
    /// entry.
    /// </summary>
    internal class DeleteAllFromWatchCommand : CommandBase
    {
        private readonly MonitoringManager monitoringManager;

        public DeleteAllFromWatchCommand(MonitoringManager monitoringManager)
        {
            this.monitoringManager = monitoringManager;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            return this.monitoringManager.Items.Length != 0;
        }

        protected override void OnExecute()
        {
            // Each item in the array is passed to RemoveItem, one at a time.
            foreach (var item in this.monitoringManager.Items)
            {
                this.monitoringManager.RemoveItem(item);
            }
        }

        #endregion
    }

    /// <summary>
    /// Removes the watch entry selected in WatchConfiguration, together with any group it belongs
    /// to.
    /// </summary>
    internal class DeleteFromWatchCommand : CommandBase
    {
        private readonly MonitoringManager monitoringManager;
        private readonly WatchConfiguration watchConfiguration;

        public DeleteFromWatchCommand(
            MonitoringManager monitoringManager,
            WatchConfiguration watchConfiguration)
        {
            this.monitoringManager = monitoringManager;
            this.watchConfiguration = watchConfiguration;
        }

        #region CommandBase

        /// <summary>
        /// Enabled only while a watch row is selected. The selection is read again in OnExecute.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return
                this.watchConfiguration.SelectedItem != null;
        }

        protected override void OnExecute()
        {
            var selectedItem = this.watchConfiguration.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            // The selected row may be a child item, such as a pallet, profile or location mode
            // entry. Climbing Parent links up to the root removes the whole group, which matches
            // how AddProjectDataToWatchCommand adds only root items to the manager.
            var monitoringItemBase = selectedItem.Handle;
            while (monitoringItemBase.Parent != null)
            {
                monitoringItemBase = monitoringItemBase.Parent;
            }

            this.monitoringManager.RemoveItem(monitoringItemBase);
        }

        #endregion
    }

    /// <summary>
    /// Adds data of the selected project to the watch list. The project's source must be
    /// RemoteMemory and CommandParameter must be set. The parameter may be a single GplProjectData
    /// or an array of them.
    /// </summary>
    internal class AddProjectDataToWatchCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly MonitoringManager monitoringManager;
        private readonly ExecutionManager executionManager;
        private readonly Func<GplProject> getSelectedProject;

        public AddProjectDataToWatchCommand(
            ILanguageService languageService,
            MonitoringManager monitoringManager,
            ExecutionManager executionManager,
            Func<GplProject> getSelectedProject)
        {
            this.languageService = languageService;
            this.monitoringManager = monitoringManager;
            this.executionManager = executionManager;
            this.getSelectedProject = getSelectedProject;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            var project = this.getSelectedProject();
            // A null project and a project from any other source both disable the command.
            var isLiveProject = project != null;
            if (isLiveProject)
            {
                isLiveProject = project.Source == ProjectSource.RemoteMemory;
            }

            // CanExecute only checks that the parameter is non-null. A parameter of an unsupported
            // type passes here and then becomes an empty array in OnExecute.
            var hasCommandParameter = this.CommandParameter != null;
            return isLiveProject && hasCommandParameter;
        }

        protected override void OnExecute()
        {
            var selectedProject = this.getSelectedProject();
            var projectDataArray = this.GetProjectData();
            // A null project or an empty data array stops before anything is added to the manager.
            if (selectedProject == null || projectDataArray.Length == 0)
            {
                return;
            }

            // The same controller helper is shared by every item created in this call.
            var controllerHelper = this.monitoringManager.Controller;
            foreach (var projectData in projectDataArray)
            {
                // Each data object yields at most one top-level item for each matching type check.
                // Data matching none of the checks adds nothing.
                var monitoringItems = this.GetMonitoringItems(controllerHelper, selectedProject, projectData);
                foreach (var monitoringItem in monitoringItems)
                {
                    this.monitoringManager.AddItem(monitoringItem);
                }
            }
        }

        /// <summary>
        /// Turns CommandParameter into an array. A single GplProjectData becomes a one-element
        /// array, an array is returned as it is, and anything else, including null, becomes an
        /// empty array.
        /// </summary>
        private GplProjectData[] GetProjectData()
        {
            var projectData = this.CommandParameter as GplProjectData;
            if (projectData != null)
            {
                return
                    new GplProjectData[]
                    {
                        projectData
                    };
            }

            var projectDataArray = this.CommandParameter as GplProjectData[];
            if (projectDataArray != null)
            {
                return
                    projectDataArray;
            }

            return
                new GplProjectData[0];
        }

        private MonitoringItemBase[] GetMonitoringItems(
            ControllerHelper controllerHelper,
            GplProject project,
            GplProjectData projectData)
        {
            var list = new List<MonitoringItemBase>();

            // Every item created in this call gets this predicate. It returns true while the
            // execution manager reports the project as not idle, and it looks up project.Name each
            // time it is evaluated.
            Func<bool> refreshPredicate =
                () =>
                !this.executionManager.IsProjectIdle(project.Name);

            // The checks are separate ifs rather than else-ifs, so a data object matching several
            // types would produce one item for each match.
            if (projectData is DoubleVariableData doubleVariableData)
            {
                var monitoringItem =
                    new DoubleVariableItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        doubleVariableData);
                list.Add(monitoringItem);
            }
            if (projectData is IntegerVariableData integerVariableData)
            {
                var monitoringItem =
                    new IntegerVariableItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        integerVariableData);
                list.Add(monitoringItem);
            }
            if (projectData is StringVariableData stringVariableData)
            {
                var monitoringItem =
                    new StringVariableItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        stringVariableData);
                list.Add(monitoringItem);
            }
            if (projectData is SingleVariableData singleVariableData)
            {
                var monitoringItem =
                    new SingleVariableItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        singleVariableData);
                list.Add(monitoringItem);
            }
            if (projectData is FrameData frameData)
            {
                var item =
                    new ReferenceFrameItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        frameData);

                // Pallet frames get one PalletItem child for each PalletItemMode value, in enum
                // order. Other frame types are added as a ReferenceFrameItem with no children.
                if (frameData.FrameType == FrameType.PalletFrame)
                {
                    var all = (PalletItemMode[])Enum.GetValues(typeof(PalletItemMode));
                    foreach (var mode in all)
                    {
                        var palletItem =
                            new PalletItem(
                                this.languageService,
                                controllerHelper,
                                refreshPredicate,
                                project.Name,
                                frameData,
                                mode);
                        item.AddItem(palletItem);
                    }
                }

                list.Add(item);
            }
            if (projectData is ProfileData profileData)
            {
                // The parent profile item uses ProfileItemMode.None, and every other mode becomes
                // a child. An enum with four values, for example, gives one parent with three
                // children.
                var item =
                    new ProfileItem(
                        this.languageService,
                        controllerHelper,
                        refreshPredicate,
                        project.Name,
                        profileData,
                        ProfileItemMode.None);

                var all = (ProfileItemMode[])Enum.GetValues(typeof(ProfileItemMode));
                foreach (var mode in all)
                {
                    if (mode == ProfileItemMode.None)
                    {
                        continue;
                    }

                    var profileItem =
                        new ProfileItem(
                            this.languageService,
                            controllerHelper,
                            refreshPredicate,
                            project.Name,
                            profileData,
                            mode);
                    item.AddItem(profileItem);
                }

                list.Add(item);
            }
            if (projectData is LocationData locationData)
            {
                MonitoringItemBase group = null;
                // Only the Cartesian and Angles location types build a group. Any other type
                // leaves group null.
                switch (locationData.Type)
                {
                    case LocationType.Cartesian:
                        group =
                            new CartesianLocationItem(
                                this.languageService,
                                controllerHelper,
                                refreshPredicate,
                                project.Name,
                                locationData);
                        break;
                    case LocationType.Angles:
                        group =
                            new JointLocationItem(
                                this.languageService,
                                controllerHelper,
                                refreshPredicate,
                                project.Name,
                                locationData);
                        break;
                }

                // For any other location type, nothing is added for this data and the method
                // returns early. Items added by earlier checks stay in the returned array.
                if (group == null)
                {
                    return
                        list.ToArray();
                }

                // Every LocationItemMode value becomes a child of the group, with no mode skipped,
                // unlike profiles where None is left out.
                var all = (LocationItemMode[])Enum.GetValues(typeof(LocationItemMode));
                foreach (var mode in all)
                {
                    var item =
                        new LocationItem(
                            this.languageService,
                            controllerHelper,
                            refreshPredicate,
                            project.Name,
                            locationData,
                            mode);
                    group.AddItem(item);
                }

                list.Add(group);
            }

            return
                list.ToArray();
        }

        #endregion
    }
}
