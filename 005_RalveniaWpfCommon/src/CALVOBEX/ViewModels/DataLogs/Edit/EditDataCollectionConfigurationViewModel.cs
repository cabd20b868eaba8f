/*
 * Edits a working copy of the data log manager's active configuration and commits it only on
 * Accept. The constructor copies ActiveConfiguration into editConfiguration. Accept copies it back
 * and calls ApplyParameters, while Cancel only reports false through SelectionMode. Commands for
 * stored configurations go through dataLogManager.SelectedConfiguration. Commands for elements act
 * on SelectedCollectionElements, using SelectedCollectionElement as the value source. Event
 * handlers queue refreshes of command availability and of the trigger database list with
 * BeginInvoke.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit {

    internal class EditDataCollectionConfigurationViewModel : ViewModelBase {

        #region Fields

        private readonly IGDSPromptService calvoBexPromptService;
        private readonly DataLogManager dataLogManager;

        #endregion

        #region Properties
        public DataLogManager Manager => dataLogManager;

        public DataLogConfiguration EditConfiguration => editConfiguration;
        /// <summary>
        /// Readonly, so this object is never replaced. Loading and saving copy contents in or out
        /// with Update, and bindings to EditConfiguration keep the same instance.
        /// </summary>
        private readonly DataLogConfiguration editConfiguration;

        public DataLoggerCollectionElement SelectedCollectionElement {
            get => selectedCollectionElement;
            set {
                // Command availability is refreshed only when UpdateValue returns true.
                if (UpdateValue(value, ref selectedCollectionElement)) {
                    UpdateUI();
                }
            }
        }
        private DataLoggerCollectionElement selectedCollectionElement;

        /// <summary>
        /// The multi-selection that most element commands count on. Changes to it raise
        /// CollectionChanged, which queues UpdateUI.
        /// </summary>
        public ExtendedObservableCollection<DataLoggerCollectionElement> SelectedCollectionElements { get; private set; }

        public ExtendedObservableCollection<ParameterDatabase> AvailableTriggerDatabaseIDs { get; private set; }

        /// <summary>
        /// Called with true after Accept and false on Cancel. It may be null, because both calls
        /// use ?.Invoke.
        /// </summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand ApplySelectedLogConfigurationCommand { get; private set; }
        public DelegateCommand RenameSelectedLogConfigurationCommand { get; private set; }
        public DelegateCommand AddAvailableLogConfigurationCommand { get; private set; }
        public DelegateCommand DeleteSelectedLogConfigurationCommand { get; private set; }
        public DelegateCommand SaveSelectedLogConfigurationCommand { get; private set; }
        public DelegateCommand ExportSelectedLogConfigurationCommand { get; private set; }

        public DelegateCommand ImportLogConfigurationCommand { get; private set; }

        public DelegateCommand SelectDataIDCommand { get; private set; }
        public DelegateCommand ClearDataIDCommand { get; private set; }
        public DelegateCommand ApplyDataIDSelectedCommand { get; private set; }

        public DelegateCommand ApplyUnitSelectedCommand { get; private set; }
        public DelegateCommand ApplyUnit2SelectedCommand { get; private set; }
        public DelegateCommand ApplyArraySelectedCommand { get; private set; }

        public DelegateCommand AcceptCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        #endregion 

        #region Construction and Destruction

        public EditDataCollectionConfigurationViewModel(ILanguageService languageService, ILogService logService,
            IGDSPromptService calvoBexPromptService, DataLogManager dataLogManager)
            : base(languageService, logService) {

            this.calvoBexPromptService = calvoBexPromptService;
            this.dataLogManager = dataLogManager;

            AvailableTriggerDatabaseIDs = new ExtendedObservableCollection<ParameterDatabase>();
            SelectedCollectionElements = new ExtendedObservableCollection<DataLoggerCollectionElement>();

            // The copy comes first, so edits reach the active configuration only in OnAccept.
            editConfiguration = new DataLogConfiguration();
            editConfiguration.Update( dataLogManager.ActiveConfiguration);

            InitializeCommands();
            UpdateTriggerDataIDs();

            // Of these three subscriptions, only the one on dataLogManager is removed in Dispose.
            dataLogManager.PropertyChanged += DataLogManager_PropertyChanged;
            editConfiguration.ElementChanged += EditConfiguration_ElementChanged;
            SelectedCollectionElements.CollectionChanged += SelectedCollectionElements_CollectionChanged;
        }

        #endregion

        #region Command Helpers

        private void UpdateUI() {

            // The null-conditional calls tolerate commands that are not assigned, including
            // AcceptCommand and CancelCommand, whose setters are public.
            ApplySelectedLogConfigurationCommand?.RaiseCanExecuteChanged();
            RenameSelectedLogConfigurationCommand?.RaiseCanExecuteChanged();
            AddAvailableLogConfigurationCommand?.RaiseCanExecuteChanged();
            DeleteSelectedLogConfigurationCommand?.RaiseCanExecuteChanged();
            SaveSelectedLogConfigurationCommand?.RaiseCanExecuteChanged();
            ExportSelectedLogConfigurationCommand?.RaiseCanExecuteChanged();
            ImportLogConfigurationCommand?.RaiseCanExecuteChanged();

            SelectDataIDCommand?.RaiseCanExecuteChanged();
            ClearDataIDCommand?.RaiseCanExecuteChanged();
            ApplyDataIDSelectedCommand?.RaiseCanExecuteChanged();

            ApplyUnitSelectedCommand?.RaiseCanExecuteChanged();
            ApplyUnit2SelectedCommand?.RaiseCanExecuteChanged();
            ApplyArraySelectedCommand?.RaiseCanExecuteChanged();

            AcceptCommand?.RaiseCanExecuteChanged();
            CancelCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Builds the wanted list, which holds Internal plus the distinct database IDs of elements
        /// whose code is not 0. It then syncs the bound collection item by item instead of clearing
        /// it. For example, shown [Internal, A] with elements using B and B gives wanted [Internal,
        /// B], so A is removed and B is added.
        /// </summary>
        private void UpdateTriggerDataIDs() {

            var ids = new List<ParameterDatabase>();
            ids.Add(ParameterDatabase.Internal);

            // Elements with code 0, such as those reset by OnClearDataID, give no trigger
            // database.
            var loggedIDs = editConfiguration.CollectionElements
                .Where(  ele => ele.DatabaseCollectionCode != 0)
                .Select(ele => ele.DatabaseCollectionID)
                .Distinct()
                .ToList();
            ids.AddRange(  loggedIDs);

            var displayedIDs = AvailableTriggerDatabaseIDs.ToArray();
            var displayIDsToAdd = ids.Where( pdb => !displayedIDs.Contains( pdb)).ToArray();
            var displayIDsToRemove = displayedIDs.Where( pdb => !ids.Contains( pdb)).ToArray();

            // Removals run before additions, so kept entries never leave the collection.
            foreach ( var pdb in displayIDsToRemove) { AvailableTriggerDatabaseIDs.Remove( pdb); }
            foreach ( var pdb in displayIDsToAdd) { AvailableTriggerDatabaseIDs.Add( pdb); }

            // When a trigger's data ID is no longer offered, for example after its last logging
            // element is cleared, that trigger's value is set to 0.
            if ( !AvailableTriggerDatabaseIDs.Contains( editConfiguration.TriggerConfiguration.DataID1)) {
                editConfiguration.TriggerConfiguration.DataID1Value = 0;
            }

            if ( !AvailableTriggerDatabaseIDs.Contains( editConfiguration.TriggerConfiguration.DataID2)) {
                editConfiguration.TriggerConfiguration.DataID2Value = 0;
            }
        }

        private void InitializeCommands() {

            ApplySelectedLogConfigurationCommand = new DelegateCommand(OnApplySelectedLogConfiguration, CanApplySelectedLogConfiguration);
            RenameSelectedLogConfigurationCommand = new DelegateCommand(OnRenameSelectedLogConfiguration, CanRenameSelectedLogConfiguration);
            AddAvailableLogConfigurationCommand = new DelegateCommand(OnAddAvailableLogConfiguration);
            DeleteSelectedLogConfigurationCommand = new DelegateCommand(OnDeleteSelectedLogConfiguration, CanDeleteSelectedLogConfiguration);
            SaveSelectedLogConfigurationCommand = new DelegateCommand(OnSaveSelectedLogConfiguration, CanSaveSelectedLogConfiguration);
            ExportSelectedLogConfigurationCommand = new DelegateCommand(OnExportSelectedLogConfiguration, CanExportSelectedLogConfiguration);
            ImportLogConfigurationCommand = new DelegateCommand( OnImportLogConfiguration);

            SelectDataIDCommand = new DelegateCommand(OnSelectDataID, CanSelectDataID);
            ClearDataIDCommand = new DelegateCommand(OnClearDataID, CanClearDataID);
            ApplyDataIDSelectedCommand = new DelegateCommand(OnApplyDataIDSelected, CanApplyDataIDSelected);
            ApplyUnitSelectedCommand = new DelegateCommand(OnApplyUnitSelected, CanApplyUnitSelected);
            ApplyUnit2SelectedCommand = new DelegateCommand(OnApplyUnit2Selected, CanApplyUnit2Selected);
            ApplyArraySelectedCommand = new DelegateCommand(OnApplyArraySelected, CanApplyArraySelected);

            AcceptCommand = new DelegateCommand(OnAccept, CanAccept);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        private bool CanApplySelectedLogConfiguration() => dataLogManager.SelectedConfiguration != null;
        private void OnApplySelectedLogConfiguration() {
            var cfg = dataLogManager.SelectedConfiguration;
            if ( cfg == null) {
                return;
            }
            // Loads the stored configuration into the working copy only. The active configuration
            // is unchanged until Accept.
            editConfiguration.Update( cfg);
        }

        private bool CanRenameSelectedLogConfiguration() => dataLogManager.SelectedConfiguration != null;
        private void OnRenameSelectedLogConfiguration() {
            if ( !calvoBexPromptService.ShowEditLogConfigurationName( out string name)) {
                return;
            }
            // The name is used only after the prompt returns true.
            dataLogManager.RenameSelectConfiguration( name);
        }

        private void OnAddAvailableLogConfiguration() {
            if ( !calvoBexPromptService.ShowEditLogConfigurationName( out string name)) {
                return;
            }
            // The new stored configuration is built from the current working copy, not from the
            // selected stored one.
            var cfg = new DataLogConfiguration() { Name = name };
            cfg.Update( editConfiguration);
            dataLogManager.AddNewConfiguration( cfg);
        }

        private bool CanDeleteSelectedLogConfiguration() => dataLogManager.SelectedConfiguration != null;
        private void OnDeleteSelectedLogConfiguration() {
            var cfg = dataLogManager.SelectedConfiguration;
            if ( cfg == null) {
                return;
            }
            if ( !calvoBexPromptService.ConfirmDeleteLogConfiguration( cfg.Name)) {
                return;
            }
            dataLogManager.DeleteSelectedConfiguration();
        }

        private bool CanSaveSelectedLogConfiguration() => dataLogManager.SelectedConfiguration != null;
        private void OnSaveSelectedLogConfiguration() {
            var cfg = dataLogManager.SelectedConfiguration;
            if ( cfg == null) {
                return;
            }
            // Overwriting needs confirmation. The working copy is copied into the selected
            // configuration before SaveSelectedConfiguration runs.
            if ( !calvoBexPromptService.ConfirmOverwriteLogConfiguration( cfg.Name)) {
                return;
            }
            cfg.Update( editConfiguration);
            dataLogManager.SaveSelectedConfiguration();
        }

        private bool CanExportSelectedLogConfiguration() => dataLogManager.SelectedConfiguration != null;
        private void OnExportSelectedLogConfiguration() {
            // Asks for one output file with the .pdlconfig extension and an empty string as the
            // last text argument. Nothing is exported when the dialog returns false.
            if ( !calvoBexPromptService.SelectOutputFile("CALVOBEX_EditDataCollectionConfigurationView_Export_Title", 
                new[] { "CALVOBEX_EditDataCollectionConfigurationView_File" }, new[] { ".pdlconfig" }, ".pdlconfig", 
                string.Empty, out string fileName)) {
                return;
            }
            dataLogManager.ExportSelectConfiguration( fileName);
        }

        private void OnImportLogConfiguration()
        {
            // Receives an array of file names and passes them all to ImportConfigurations in one
            // call.
            if ( !calvoBexPromptService.SelectFile("CALVOBEX_EditDataCollectionConfigurationView_Import_Title",
                new[] { "CALVOBEX_EditDataCollectionConfigurationView_File" }, new[] { ".pdlconfig" }, ".pdlconfig", 
                true, out string[] fileNames)) {
                return;
            }
            dataLogManager.ImportConfigurations( fileNames);
        }

        /// <summary>
        /// Needs exactly one selected element. OnSelectDataID then edits SelectedCollectionElement,
        /// not the list.
        /// </summary>
        private bool CanSelectDataID() => SelectedCollectionElements.Count == 1;
        private void OnSelectDataID() {
            var ele = SelectedCollectionElement;
            if ( ele == null) {
                return;
            }
            if ( !calvoBexPromptService.ShowDataIDSelectionUI( out var pdb)) {
                return;
            }
            ele.DatabaseCollectionID = pdb;
            // Changing an element's property does not change the selection collection, so
            // availability is refreshed by hand.
            UpdateUI();
        }

        private bool CanClearDataID() => SelectedCollectionElements.Count > 0;
        private void OnClearDataID() {
            foreach ( var ele in SelectedCollectionElements) {
                // Resets each selected element to code 0, Unit 1, Unit2 0 and Array 1. The code
                // change also drops its database from the trigger list through
                // UpdateTriggerDataIDs, if the element raises ElementChanged.
                ele.DatabaseCollectionCode = 0;
                ele.Unit = 1;
                ele.Unit2 = 0;
                ele.Array = 1;
            }
            UpdateUI();
        }

        /// <summary>
        /// More than one is required, because with one selected element copying from the source
        /// would only copy onto itself.
        /// </summary>
        private bool CanApplyDataIDSelected() => SelectedCollectionElements.Count > 1;
        private void OnApplyDataIDSelected() {
            OnUpdateSelected( ( item, source) => {
                item.DatabaseCollectionID = source.DatabaseCollectionID;
            });
        }

        private bool CanApplyUnitSelected() => SelectedCollectionElements.Count > 1;
        private void OnApplyUnitSelected() {
            OnUpdateSelected( ( item, source) => {
                item.Unit = source.Unit;
            });
        }

        private bool CanApplyUnit2Selected() => SelectedCollectionElements.Count > 1;
        private void OnApplyUnit2Selected() {
            OnUpdateSelected( ( item, source) => {
                item.Unit2 = source.Unit2;
            });
        }

        private bool CanApplyArraySelected() => SelectedCollectionElements.Count > 1;
        private void OnApplyArraySelected() {
            OnUpdateSelected( ( item, source) => {
                item.Array = source.Array;
            });
        }

        private bool CanAccept() => true;
        private void OnAccept() {
            // The order matters: copy into the active configuration, apply parameters, then report
            // success through SelectionMode.
            dataLogManager.ActiveConfiguration.Update( editConfiguration);
            dataLogManager.ApplyParameters();
            SelectionMode?.Invoke( true);
        }

        private void OnCancel() {
            SelectionMode?.Invoke( false);
        }

        /// <summary>
        /// Copies one field from SelectedCollectionElement to every element in
        /// SelectedCollectionElements, including the source itself. For example, with three
        /// elements selected and a source Unit of 5, all three end with Unit 5. Nothing runs when
        /// the source is null.
        /// </summary>
        private void OnUpdateSelected( Action<DataLoggerCollectionElement, DataLoggerCollectionElement> action) {
            var source = SelectedCollectionElement;
            if ( source == null) {
                return;
            }
            foreach ( var item in SelectedCollectionElements) {
                action.Invoke( item, source);
            }
        }

        #endregion 

        #region Event Handlers

        private void DataLogManager_PropertyChanged( object sender, PropertyChangedEventArgs e) {
            switch ( e.PropertyName) {
                case nameof(DataLogManager.SelectedConfiguration):
                    // Only a change of SelectedConfiguration matters here, because every
                    // stored-configuration command checks it. The refresh is queued rather than
                    // run inline.
                    BeginInvoke(UpdateUI);
                    break;
            }
        }

        private void EditConfiguration_ElementChanged( object sender, EventArgs e) {
            // Any change to an element of the working copy recomputes the trigger database list.
            BeginInvoke(UpdateTriggerDataIDs);
        }

        private void SelectedCollectionElements_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            BeginInvoke(UpdateUI);
        }
        #endregion

        #region Arguments and Destruction

        protected override void Dispose(bool disposing) {
            // The manager outlives this view model, so its handler is removed before the base
            // class disposes.
            dataLogManager.PropertyChanged -= DataLogManager_PropertyChanged;
            base.Dispose(disposing);
        }

        #endregion

    }
}
