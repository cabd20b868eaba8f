using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Util
{
    /// <summary>
    /// The data of one GPO file sorted into the motion object editor's categories (one list per
    /// tab), with the user's selection. The selection counts only the items of the category on
    /// show, so rows left selected on another tab do not take part.
    /// </summary>
    public class GpoEditProperties : NotifierBase
    {
        /// <summary>
        /// Fixed at construction: ProjectData always reads this project and file.
        /// </summary>
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProject project;
        private readonly GplFile file;
        private readonly Action selectionChanged;
        private int selectedCategoryIndex;
        private GplProjectData focusedItem;

        public ExtendedObservableCollection<LocationData> Locations { get; } = new ExtendedObservableCollection<LocationData>();
        public ExtendedObservableCollection<ProfileData> Profiles { get; } = new ExtendedObservableCollection<ProfileData>();
        public ExtendedObservableCollection<FrameData> ReferenceFrames { get; } = new ExtendedObservableCollection<FrameData>();
        public ExtendedObservableCollection<FrameData> PalletFrames { get; } = new ExtendedObservableCollection<FrameData>();
        public ExtendedObservableCollection<VariableData> AllVariables { get; } = new ExtendedObservableCollection<VariableData>();
        public ExtendedObservableCollection<IntegerVariableData> IntegerVariables { get; } = new ExtendedObservableCollection<IntegerVariableData>();
        public ExtendedObservableCollection<SingleVariableData> SingleVariables { get; } = new ExtendedObservableCollection<SingleVariableData>();
        public ExtendedObservableCollection<DoubleVariableData> DoubleVariables { get; } = new ExtendedObservableCollection<DoubleVariableData>();
        public ExtendedObservableCollection<StringVariableData> StringVariables { get; } = new ExtendedObservableCollection<StringVariableData>();

        /// <summary>Rows the view has selected, on any tab; filled by ListControlExtensions.SelectedItems.</summary>
        public ObservableCollection<GplProjectData> SelectedItems { get; } = new ObservableCollection<GplProjectData>();

        /// <summary>All data of the file, in file order.</summary>
        public GplProjectData[] ProjectData => gpoDataManager.GetProjectData(project, file);

        /// <summary>Tab index; the tabs follow the order of MotionObjectCategories.</summary>
        public int SelectedCategoryIndex
        {
            get => selectedCategoryIndex;
            set
            {
                // Only a real change notifies, so setting the same tab again leaves the owner's
                // callback unfired.
                if (UpdateValue(value, ref selectedCategoryIndex))
                {
                    OnPropertyChanged(nameof(SelectedCategory));
                    OnSelectionChanged();
                }
            }
        }

        /// <summary>
        /// The cast relies on the tabs following the enum order. An index with no enum member gives
        /// an empty listing, so nothing counts as selected.
        /// </summary>
        public MotionObjectCategories SelectedCategory => (MotionObjectCategories)SelectedCategoryIndex;

        /// <summary>The item SelectVariable picked, for the view to show as selected.</summary>
        public GplProjectData FocusedItem
        {
            get => focusedItem;
            private set => UpdateValue(value, ref focusedItem);
        }

        public GplProjectData[] CurrentSelections
        {
            get
            {
                var listing = GetCategoryListing(SelectedCategory);
                // Keeps only rows of the visible tab, in SelectedItems order rather than display
                // order. Distinct drops an item that appears more than once in SelectedItems.
                return SelectedItems.Where(listing.Contains).Distinct().ToArray();
            }
        }

        public GplProjectData CurrentSelection => CurrentSelections.FirstOrDefault();

        public bool IsLocationCategorySelected => SelectedCategory == MotionObjectCategories.Locations;
        public bool IsReferenceFrameCategorySelected => SelectedCategory == MotionObjectCategories.ReferenceFrames;
        public bool IsPalletFrameCategorySelected => SelectedCategory == MotionObjectCategories.PalletFrames;
        public bool IsAllVariableCategorySelected => SelectedCategory == MotionObjectCategories.AllVariables;

        public bool IsArrayVariable => CurrentSelection?.IsArray == true;
        /// <summary>
        /// True only for a mix of array and non-array items; all arrays or no arrays gives false.
        /// </summary>
        public bool AreArrayAndNonArrayVariablesSelected => CurrentSelections.Any(s => s.IsArray) && CurrentSelections.Any(s => !s.IsArray);
        public bool AreMultipleLocationsSelected => IsLocationCategorySelected && CurrentSelections.Length > 1;

        public GplProjectData SelectedLocation => IsLocationCategorySelected ? CurrentSelection : null;
        /// <summary>
        /// An empty array, not null, so callers can enumerate it on any tab.
        /// </summary>
        public GplProjectData[] SelectedLocations => IsLocationCategorySelected ? CurrentSelections : new GplProjectData[0];
        public GplProjectData SelectedReferenceFrame => IsReferenceFrameCategorySelected ? CurrentSelection : null;
        public GplProjectData SelectedPalletFrame => IsPalletFrameCategorySelected ? CurrentSelection : null;

        public GpoEditProperties(ILanguageService languageService, GpoDataManager gpoDataManager, GplProject project, GplFile file, Action selectionChanged)
        {
            this.gpoDataManager = gpoDataManager;
            this.project = project;
            this.file = file;
            this.selectionChanged = selectionChanged;
            // Every add, remove or clear fires the callback. SelectVariable's Clear and Add
            // therefore fire it twice.
            SelectedItems.CollectionChanged += (s, e) => OnSelectionChanged();
        }

        /// <summary>Fills every listing from the file's data.</summary>
        public void Initialize()
        {
            // AddProjectDataToDisplay only appends, so each listing is cleared first or items
            // would be listed twice.
            foreach (var category in (MotionObjectCategories[])Enum.GetValues(typeof(MotionObjectCategories)))
                ClearListing(category);
            SelectedItems.Clear();
            AddProjectDataToDisplay(ProjectData);
        }

        /// <summary>
        /// Appends without checking for duplicates; callers clear the listing or pass only new
        /// data. Null entries and data of other types match no case and are skipped.
        /// </summary>
        public void AddProjectDataToDisplay(GplProjectData[] projectData)
        {
            foreach (var data in projectData)
            {
                switch (data)
                {
                    case LocationData location: Locations.Add(location); break;
                    case ProfileData profile: Profiles.Add(profile); break;
                    // Must stay above the plain FrameData case. Every frame that is not a RefFrame
                    // goes to PalletFrames.
                    case FrameData frame when frame.FrameType == FrameType.RefFrame: ReferenceFrames.Add(frame); break;
                    case FrameData frame: PalletFrames.Add(frame); break;
                    // A variable goes to AllVariables and to its typed listing. A variable of any
                    // other type is listed only in AllVariables.
                    case VariableData variable:
                        AllVariables.Add(variable);
                        switch (variable)
                        {
                            case IntegerVariableData i: IntegerVariables.Add(i); break;
                            case SingleVariableData s: SingleVariables.Add(s); break;
                            case DoubleVariableData d: DoubleVariables.Add(d); break;
                            case StringVariableData t: StringVariables.Add(t); break;
                        }
                        break;
                }
            }
        }

        public void OnDataRemoved(GplProjectData projectData)
        {
            // A failed cast gives null. The listings never hold null, so that Remove finds
            // nothing.
            Locations.Remove(projectData as LocationData);
            Profiles.Remove(projectData as ProfileData);
            // A frame is tried in both frame listings, since its type decides which one holds it.
            ReferenceFrames.Remove(projectData as FrameData);
            PalletFrames.Remove(projectData as FrameData);
            AllVariables.Remove(projectData as VariableData);
            IntegerVariables.Remove(projectData as IntegerVariableData);
            SingleVariables.Remove(projectData as SingleVariableData);
            DoubleVariables.Remove(projectData as DoubleVariableData);
            StringVariables.Remove(projectData as StringVariableData);
            // Removes every copy, not just the first.
            while (SelectedItems.Remove(projectData)) { }
        }

        /// <summary>Rebuilds both frame listings, e.g. after a frame was renamed.</summary>
        public void UpdateAllFrameListing()
        {
            ClearListing(MotionObjectCategories.ReferenceFrames);
            ClearListing(MotionObjectCategories.PalletFrames);
            // Both listings are rebuilt from the file, so a frame whose type changed moves to the
            // other listing.
            AddProjectDataToDisplay(ProjectData.OfType<FrameData>().ToArray());
        }

        /// <summary>The items of one category, in display order.</summary>
        public List<GplProjectData> GetCategoryListing(MotionObjectCategories category)
        {
            switch (category)
            {
                // Returns a new list each time; changing it does not change the listing.
                case MotionObjectCategories.Locations: return Locations.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.Profiles: return Profiles.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.ReferenceFrames: return ReferenceFrames.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.PalletFrames: return PalletFrames.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.AllVariables: return AllVariables.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.IntegerVariables: return IntegerVariables.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.SingleVariables: return SingleVariables.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.DoubleVariables: return DoubleVariables.Cast<GplProjectData>().ToList();
                case MotionObjectCategories.StringVariables: return StringVariables.Cast<GplProjectData>().ToList();
                // Also reached by an index with no enum member.
                default: return new List<GplProjectData>();
            }
        }

        /// <summary>
        /// Shows and selects the item with the given name ("loc" or, for an array element,
        /// "loc(2)"). Variables are shown on the all-variables tab.
        /// </summary>
        public void SelectVariable(string name)
        {
            var data = ProjectData;
            // ReferenceName is tried first and Name only if nothing matches. With duplicates the
            // first in file order wins.
            var item = data.FirstOrDefault(d => d.ReferenceName == name) ?? data.FirstOrDefault(d => d.Name == name);
            if (item == null)
                return;

            // The tab is set before the selection, so the final notification from Add already sees
            // the new tab and counts the item.
            SelectedCategoryIndex = (int)GetCategory(item);
            SelectedItems.Clear();
            SelectedItems.Add(item);
            FocusedItem = item;
        }

        /// <summary>Selects the variable declared at the error's line.</summary>
        public void SelectError(CompilationErrorBase error)
        {
            // A null or empty name means no variable at that line, and the selection stays as it
            // is.
            string name = gpoDataManager.GetVariableNameInScope(project, file, error.LineNumber);
            if (!string.IsNullOrEmpty(name))
                SelectVariable(name);
        }

        /// <summary>Tells bound views that the derived selection properties may have changed.</summary>
        public void Refresh()
        {
            // These depend on SelectedItems and the tab, yet OnSelectionChanged does not raise
            // them itself.
            OnPropertyChanged(nameof(CurrentSelections));
            OnPropertyChanged(nameof(CurrentSelection));
            OnPropertyChanged(nameof(IsArrayVariable));
            OnPropertyChanged(nameof(AreArrayAndNonArrayVariablesSelected));
            OnPropertyChanged(nameof(AreMultipleLocationsSelected));
            OnPropertyChanged(nameof(SelectedLocation));
            OnPropertyChanged(nameof(SelectedLocations));
            OnPropertyChanged(nameof(SelectedReferenceFrame));
            OnPropertyChanged(nameof(SelectedPalletFrame));
        }

        private void OnSelectionChanged()
        {
            OnPropertyChanged(nameof(IsLocationCategorySelected));
            OnPropertyChanged(nameof(IsReferenceFrameCategorySelected));
            OnPropertyChanged(nameof(IsPalletFrameCategorySelected));
            OnPropertyChanged(nameof(IsAllVariableCategorySelected));
            // The owner's callback refreshes its commands and calls Refresh.
            selectionChanged?.Invoke();
        }

        /// <summary>
        /// Anything that is not a location, profile or frame goes to the all-variables tab.
        /// </summary>
        private static MotionObjectCategories GetCategory(GplProjectData data)
        {
            switch (data)
            {
                case LocationData _: return MotionObjectCategories.Locations;
                case ProfileData _: return MotionObjectCategories.Profiles;
                case FrameData frame: return frame.FrameType == FrameType.RefFrame ? MotionObjectCategories.ReferenceFrames : MotionObjectCategories.PalletFrames;
                default: return MotionObjectCategories.AllVariables;
            }
        }

        /// <summary>
        /// An unknown category clears nothing.
        /// </summary>
        private void ClearListing(MotionObjectCategories category)
        {
            switch (category)
            {
                case MotionObjectCategories.Locations: Locations.Clear(); break;
                case MotionObjectCategories.Profiles: Profiles.Clear(); break;
                case MotionObjectCategories.ReferenceFrames: ReferenceFrames.Clear(); break;
                case MotionObjectCategories.PalletFrames: PalletFrames.Clear(); break;
                case MotionObjectCategories.AllVariables: AllVariables.Clear(); break;
                case MotionObjectCategories.IntegerVariables: IntegerVariables.Clear(); break;
                case MotionObjectCategories.SingleVariables: SingleVariables.Clear(); break;
                case MotionObjectCategories.DoubleVariables: DoubleVariables.Clear(); break;
                case MotionObjectCategories.StringVariables: StringVariables.Clear(); break;
            }
        }
    }
}
