/*
 * Holds the editable robot configuration for a WPF settings view: the chosen robot model, that
 * model's size, rail, mount, column, head and outer-link options, the CAD resources offered for a
 * custom head or gripper, and the default tool transform. Every option is a translated enumeration
 * name. Values go to the view as display text, and BuildDescriptor maps them back through
 * TranslateFromEnumeration to build a RobotDescriptor for the chosen model. The constructor, and
 * later Update, read the stored descriptor and tool from the robot descriptor context. Changing
 * the model or the active model's head asks the kinematic service for a fresh default tool, while
 * the head and gripper resource setters write straight back to the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization.UI.ViewModels.RobotConfiguration
{
    /// <summary>
    /// Change notification comes from PropertyNotifierBase through UpdateValue and
    /// OnPropertyChanged. Flags such as IsPF400Selected or IsC3TransverseRailSelected are computed
    /// on every read. They are refreshed in a bound view only by the explicit OnPropertyChanged
    /// calls in the setters they depend on.
    /// </summary>
    public class RobotConfigurationProperties : PropertyNotifierBase
    {
        #region Variables

        /// <summary>
        /// Used only by UpdateToolFromKinematicModel, to check that a built descriptor is supported
        /// and to fetch that descriptor's default tool.
        /// </summary>
        private readonly IKinematicService kinematicService;
        /// <summary>
        /// Shared source and sink. The stored descriptor and tool transformation are read from it,
        /// and the head and gripper resource setters write their identifiers into it at once,
        /// without going through BuildDescriptor.
        /// </summary>
        private readonly IRobotDescriptorContext robotDescriptorContext;
        /// <summary>
        /// Supplies AvailableResources, which InitializeCadResources mirrors into CadResources.
        /// </summary>
        private readonly VisualResourceManager visualResourceManager;
        /// <summary>
        /// Translated display names, built once in the constructor. They are both the items of
        /// AvailableRobotModels and the values each Is...Selected property compares
        /// SelectedRobotModel against, so a model is recognised by its translated text. Two keys
        /// with the same translation would make two of those flags true together.
        /// </summary>
        private readonly String RobotName_Unknown;
        private readonly String RobotName_PF400;
        private readonly String RobotName_PF3400;
        private readonly String RobotName_C10;
        private readonly String RobotName_C8;
        private readonly String RobotName_C5;
        private readonly String RobotName_C3;

        #endregion

        #region Accessors to Changeable Configuration

        /// <summary>
        /// Nothing in this class reads it; it is only stored and announced for the view.
        /// </summary>
        private Boolean canChangeDefaultRobotConfiguration;
        public Boolean CanChangeDefaultRobotConfiguration
        {
            get { return canChangeDefaultRobotConfiguration; }
            set { UpdateValue(value, ref canChangeDefaultRobotConfiguration, nameof(CanChangeDefaultRobotConfiguration)); }
        }

        /// <summary>
        /// Filled once in the constructor with the seven translated model names, Unknown first, and
        /// not changed afterwards by this class.
        /// </summary>
        public ExtendedObservableCollection<String> AvailableRobotModels { get; private set; }

        private String robotModel;
        public String SelectedRobotModel
        {
            get { return robotModel; }
            set
            {
                // When UpdateValue returns true, the tool is recomputed for the new model and the
                // per-model flags are announced so bound views refresh. Assigning the same text
                // again does neither.
                if (UpdateValue(value, ref robotModel, nameof(SelectedRobotModel)))
                {
                    UpdateToolFromKinematicModel();

                    OnPropertyChanged(nameof(IsPF400Selected));
                    OnPropertyChanged(nameof(IsPF3400Selected));
                    OnPropertyChanged(nameof(IsC3Selected));
                    OnPropertyChanged(nameof(IsC5Selected));
                    OnPropertyChanged(nameof(IsC10Selected));
                    OnPropertyChanged(nameof(IsC8Selected));
                }
            }
        }

        /// <summary>
        /// Replaced by UpdateToolFromKinematicModel when the model or the active model's head
        /// changes, and by InitializeTool with the stored tool transformation.
        /// </summary>
        private GplTransform defaultTool;
        public GplTransform DefaultTool
        {
            get { return defaultTool; }
            set { UpdateValue(value, ref defaultTool, nameof(DefaultTool)); }
        }

        #endregion

        #region Accessors For Robot Model Properties

        /// <summary>
        /// Computed on each read and never stored; it is true whenever the selection equals the
        /// translated Unknown name.
        /// </summary>
        public Boolean IsUnknownSelected => SelectedRobotModel == RobotName_Unknown;

        public Boolean IsPF400Selected => SelectedRobotModel == RobotName_PF400;

        /// <summary>
        /// Translated PF400Size names, Standard then Extended. Changing the selected size does not
        /// recompute DefaultTool; only the model and head setters do that.
        /// </summary>
        public ExtendedObservableCollection<String> PF400Sizes { get; private set; }

        private String selectedPf400Size;
        public String SelectedPF400Size
        {
            get { return selectedPf400Size; }
            set { UpdateValue(value, ref selectedPf400Size, nameof(SelectedPF400Size)); }
        }

        /// <summary>
        /// The four translated PF400TransverseLength names, with None first.
        /// </summary>
        public ExtendedObservableCollection<String> PF400TransverseLengths { get; private set; }

        private String selectedPF400TransverseLength;
        public String SelectedPF400TransverseLength
        {
            get { return selectedPF400TransverseLength; }
            set
            {
                // IsPF400TransverseRailSelected is derived from this value, so it is announced
                // here. Without this call a bound rail flag would keep its old state.
                if (UpdateValue(value, ref selectedPF400TransverseLength, nameof(SelectedPF400TransverseLength)))
                {
                    OnPropertyChanged(nameof(IsPF400TransverseRailSelected));
                }
            }
        }

        /// <summary>
        /// A rail counts as present for any length other than None. This compares translated
        /// strings, so it relies on the None text differing from every other length's text.
        /// </summary>
        public Boolean IsPF400TransverseRailSelected =>
            SelectedPF400TransverseLength != TranslateEnumeration(PF400TransverseLength.None);

        /// <summary>
        /// Rotated then Standard. The mount is separate from the length and keeps its value even
        /// while the length is None.
        /// </summary>
        public ExtendedObservableCollection<String> PF400TransverseMounts { get; private set; }

        private String selectedPF400TransverseMount;
        public String SelectedPF400TransverseMount
        {
            get { return selectedPF400TransverseMount; }
            set { UpdateValue(value, ref selectedPF400TransverseMount, nameof(SelectedPF400TransverseMount)); }
        }

        /// <summary>
        /// Medium is first in the list and is also the value used when PF400 is not the stored
        /// model.
        /// </summary>
        public ExtendedObservableCollection<String> PF400ZColumnLengths { get; private set; }

        private String selectedPF400ZColumnLength;
        public String SelectedPF400ZColumnLength
        {
            get { return selectedPF400ZColumnLength; }
            set { UpdateValue(value, ref selectedPF400ZColumnLength, nameof(SelectedPF400ZColumnLength)); }
        }

        /// <summary>
        /// None, Generic and SingleHead23N only. The PF3400, C3, C5 and C10 head lists also offer
        /// DualHead23N and SingleHead60N.
        /// </summary>
        public ExtendedObservableCollection<String> PF400Heads { get; private set; }

        private String selectedPF400Head;
        public String SelectedPF400Head
        {
            get { return selectedPF400Head; }
            set
            {
                // The tool is recomputed only when the value changed and PF400 is the active
                // model. Filling in PF400 defaults while another model is active therefore leaves
                // DefaultTool alone.
                if (UpdateValue(value, ref selectedPF400Head, nameof(SelectedPF400Head)) && IsPF400Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Every head resource property in this class reads the same CustomHeadResourceIdentifier,
        /// so they all show the same resource whichever model's panel is bound.
        /// </summary>
        public VisualResource SelectedPF400HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomHeadResourceIdentifier;
                // Returns null when no entry in CadResources carries that identifier, for example
                // when the resource was not in AvailableResources at the last refresh.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                // With another model selected, the value is dropped and no change is raised, so
                // the context keeps its current identifier.
                if (IsPF400Selected)
                {
                    // A null resource is stored as String.Empty in the context.
                    robotDescriptorContext.CustomHeadResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedPF400HeadResource));
                }
            }
        }

        /// <summary>
        /// PF3400 has no size option. Otherwise it follows the PF400 pattern of rail length, mount,
        /// column and head.
        /// </summary>
        public Boolean IsPF3400Selected => SelectedRobotModel == RobotName_PF3400;

        public ExtendedObservableCollection<String> PF3400TransverseLengths { get; private set; }

        private String selectedPF3400TransverseLength;
        public String SelectedPF3400TransverseLength
        {
            get { return selectedPF3400TransverseLength; }
            set
            {
                // Announces the derived rail flag alongside the length, as the PF400 setter does.
                if (UpdateValue(value, ref selectedPF3400TransverseLength, nameof(SelectedPF3400TransverseLength)))
                {
                    OnPropertyChanged(nameof(IsPF3400TransverseRailSelected));
                }
            }
        }

        /// <summary>
        /// Same rule as for PF400: any length other than the translated None text means a rail
        /// is fitted.
        /// </summary>
        public Boolean IsPF3400TransverseRailSelected =>
            SelectedPF3400TransverseLength != TranslateEnumeration(PF3400TransverseLength.None);

        public ExtendedObservableCollection<String> PF3400TransverseMounts { get; private set; }

        private String selectedPF3400TransverseMount;
        public String SelectedPF3400TransverseMount
        {
            get { return selectedPF3400TransverseMount; }
            set { UpdateValue(value, ref selectedPF3400TransverseMount, nameof(SelectedPF3400TransverseMount)); }
        }

        public ExtendedObservableCollection<String> PF3400ZColumnLengths { get; private set; }

        private String selectedPF3400ZColumnLength;
        public String SelectedPF3400ZColumnLength
        {
            get { return selectedPF3400ZColumnLength; }
            // Changing the column does not recompute DefaultTool.
            set { UpdateValue(value, ref selectedPF3400ZColumnLength, nameof(SelectedPF3400ZColumnLength)); }
        }

        public ExtendedObservableCollection<String> PF3400Heads { get; private set; }

        private String selectedPF3400Head;
        public String SelectedPF3400Head
        {
            get { return selectedPF3400Head; }
            set
            {
                // The non-short-circuit & also evaluates IsPF3400Selected when nothing changed.
                // That getter only compares strings, so the outcome matches the && used by the
                // sibling setters.
                if (UpdateValue(value, ref selectedPF3400Head, nameof(SelectedPF3400Head)) & IsPF3400Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Reads and writes the same head identifier as SelectedPF400HeadResource, so both show the
        /// same resource. Writes are honoured only while PF3400 is the model.
        /// </summary>
        public VisualResource SelectedPF3400HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomHeadResourceIdentifier;
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                if (IsPF3400Selected)
                {
                    robotDescriptorContext.CustomHeadResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedPF3400HeadResource));
                }
            }
        }

        /// <summary>
        /// C3 combines a rail and a size, as PF400 does, with the wider head list of PF3400.
        /// </summary>
        public Boolean IsC3Selected => SelectedRobotModel == RobotName_C3;

        public ExtendedObservableCollection<String> C3TransverseLengths { get; private set; }

        private String selectedC3TransverseLength;
        public String SelectedC3TransverseLength
        {
            get { return selectedC3TransverseLength; }
            set
            {
                // Announces the derived C3 rail flag together with the length.
                if (UpdateValue(value, ref selectedC3TransverseLength, nameof(SelectedC3TransverseLength)))
                {
                    OnPropertyChanged(nameof(IsC3TransverseRailSelected));
                }
            }
        }

        /// <summary>
        /// Same rule: any C3 length other than the translated None text means a rail is fitted.
        /// </summary>
        public Boolean IsC3TransverseRailSelected =>
            SelectedC3TransverseLength != TranslateEnumeration(C3TransverseLength.None);

        public ExtendedObservableCollection<String> C3TransverseMounts { get; private set; }

        private String selectedC3TransverseMount;
        public String SelectedC3TransverseMount
        {
            get { return selectedC3TransverseMount; }
            set { UpdateValue(value, ref selectedC3TransverseMount, nameof(SelectedC3TransverseMount)); }
        }

        /// <summary>
        /// Standard then Extended. Standard is the default when C3 is not the stored model.
        /// </summary>
        public ExtendedObservableCollection<String> C3Sizes { get; private set; }

        private String selectedC3Size;
        public String SelectedC3Size
        {
            get { return selectedC3Size; }
            set { UpdateValue(value, ref selectedC3Size, nameof(SelectedC3Size)); }
        }

        public ExtendedObservableCollection<String> C3ZColumnLengths { get; private set; }

        private String selectedC3ZColumnLength;
        public String SelectedC3ZColumnLength
        {
            get { return selectedC3ZColumnLength; }
            set { UpdateValue(value, ref selectedC3ZColumnLength, nameof(SelectedC3ZColumnLength)); }
        }

        public ExtendedObservableCollection<String> C3Heads { get; private set; }

        private String selectedC3Head;
        public String SelectedC3Head
        {
            get { return selectedC3Head; }
            set
            {
                // As with the other heads, the tool follows the head only while C3 is the active
                // model.
                if (UpdateValue(value, ref selectedC3Head, nameof(SelectedC3Head)) && IsC3Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Shares the head identifier with the other models' head resource properties.
        /// </summary>
        public VisualResource SelectedC3HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomHeadResourceIdentifier;
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                if (IsC3Selected)
                {
                    robotDescriptorContext.CustomHeadResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedC3HeadResource));
                }
            }
        }

        /// <summary>
        /// C5 offers rail length, a single mount choice, column and head, and has no size option.
        /// </summary>
        public Boolean IsC5Selected => SelectedRobotModel == RobotName_C5;

        public ExtendedObservableCollection<String> C5TransverseLengths { get; private set; }

        private String selectedC5TransverseLength;
        public String SelectedC5TransverseLength
        {
            get { return selectedC5TransverseLength; }
            set
            {
                // Announces the derived C5 rail flag together with the length.
                if (UpdateValue(value, ref selectedC5TransverseLength, nameof(SelectedC5TransverseLength)))
                {
                    OnPropertyChanged(nameof(IsC5TransverseRailSelected));
                }
            }
        }

        /// <summary>
        /// Same rule: any C5 length other than the translated None text means a rail is fitted.
        /// </summary>
        public Boolean IsC5TransverseRailSelected =>
            SelectedC5TransverseLength != TranslateEnumeration(C5TransverseLength.None);

        public ExtendedObservableCollection<String> C5TransverseMounts { get; private set; }

        private String selectedC5TransverseMount;
        public String SelectedC5TransverseMount
        {
            get { return selectedC5TransverseMount; }
            set { UpdateValue(value, ref selectedC5TransverseMount, nameof(SelectedC5TransverseMount)); }
        }

        public ExtendedObservableCollection<String> C5ZColumnLengths { get; private set; }

        private String selectedC5ZColumnLength;
        public String SelectedC5ZColumnLength
        {
            get { return selectedC5ZColumnLength; }
            set { UpdateValue(value, ref selectedC5ZColumnLength, nameof(SelectedC5ZColumnLength)); }
        }

        public ExtendedObservableCollection<String> C5Heads { get; private set; }

        private String selectedC5Head;
        public String SelectedC5Head
        {
            get { return selectedC5Head; }
            set
            {
                // Recomputes the tool only when the value changed and C5 is the active model.
                if (UpdateValue(value, ref selectedC5Head, nameof(SelectedC5Head)) && IsC5Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Shares the head identifier with the other models' head resource properties.
        /// </summary>
        public VisualResource SelectedC5HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomHeadResourceIdentifier;
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                if (IsC5Selected)
                {
                    robotDescriptorContext.CustomHeadResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedC5HeadResource));
                }
            }
        }

        /// <summary>
        /// C10 has no rail, mount or size. Its extra choice is the outer link.
        /// </summary>
        public Boolean IsC10Selected => SelectedRobotModel == RobotName_C10;

        /// <summary>
        /// Uses the shared CSeriesZColumnLength values, as C8 does, rather than a model-specific
        /// enumeration.
        /// </summary>
        public ExtendedObservableCollection<String> C10ZColumnLengths { get; private set; }

        private String selectedC10ZColumnLength;
        public String SelectedC10ZColumnLength
        {
            get { return selectedC10ZColumnLength; }
            set { UpdateValue(value, ref selectedC10ZColumnLength, nameof(SelectedC10ZColumnLength)); }
        }

        public ExtendedObservableCollection<String> C10Heads { get; private set; }

        private String selectedC10Head;
        public String SelectedC10Head
        {
            get { return selectedC10Head; }
            set
            {
                // Recomputes the tool only when the value changed and C10 is the active model.
                if (UpdateValue(value, ref selectedC10Head, nameof(SelectedC10Head)) && IsC10Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Below then Above. Changing the outer link does not recompute DefaultTool.
        /// </summary>
        public ExtendedObservableCollection<String> C10OuterLinks { get; private set; }

        private String selectedC10OuterLink;
        public String SelectedC10OuterLink
        {
            get { return selectedC10OuterLink; }
            set { UpdateValue(value, ref selectedC10OuterLink, nameof(SelectedC10OuterLink)); }
        }

        /// <summary>
        /// Shares the head identifier with the other models' head resource properties.
        /// </summary>
        public VisualResource SelectedC10HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomHeadResourceIdentifier;
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                if (IsC10Selected)
                {
                    robotDescriptorContext.CustomHeadResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedC10HeadResource));
                }
            }
        }

        /// <summary>
        /// C8 has no head list. Its only option is the column length, and its custom CAD part is a
        /// gripper rather than a head.
        /// </summary>
        public Boolean IsC8Selected => SelectedRobotModel == RobotName_C8;

        public ExtendedObservableCollection<String> C8ZColumnLengths { get; private set; }

        private String selectedC8ZColumnLength;
        public String SelectedC8ZColumnLength
        {
            get { return selectedC8ZColumnLength; }
            set { UpdateValue(value, ref selectedC8ZColumnLength, nameof(SelectedC8ZColumnLength)); }
        }

        /// <summary>
        /// Reads and writes CustomGripperResourceIdentifier, a different context property from the
        /// head identifier the other models use. A C8 gripper choice and a head choice therefore do
        /// not overwrite each other.
        /// </summary>
        public VisualResource SelectedC8GripperResource
        {
            get
            {
                var identifier = robotDescriptorContext.CustomGripperResourceIdentifier;
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);

            }
            set
            {
                if (IsC8Selected)
                {
                    robotDescriptorContext.CustomGripperResourceIdentifier = value?.Identifier ?? String.Empty;
                    OnPropertyChanged(nameof(SelectedC8GripperResource));
                }
            }
        }

        #endregion

        #region Accessors for CAD Resources

        /// <summary>
        /// Kept in step with AvailableResources by InitializeCadResources. The head and gripper
        /// resource getters search it by identifier.
        /// </summary>
        public ExtendedObservableCollection<VisualResource> CadResources { get; private set; }

        #endregion

        #region Constructor

        public RobotConfigurationProperties(ILanguageService languageService, ILogService logService,
            IKinematicService kinematicService, IRobotDescriptorContext robotDescriptorContext,
            VisualResourceManager visualResourceManager)
            : base(languageService, logService)
        {
            // The dependencies are stored before any translation or lookup, because every
            // initialisation step below uses them.
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.visualResourceManager = visualResourceManager;

            // Each name is translated once. The same strings serve as list items and comparison
            // keys, so they must exist before AvailableRobotModels is filled and before the model
            // is chosen.
            this.RobotName_Unknown = Translate("CALVOBEX_DefaultRobotConfigurationHelper_UnknownRobot");
            this.RobotName_PF400 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_PF400");
            this.RobotName_PF3400 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_PF3400");
            this.RobotName_C10 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C10");
            this.RobotName_C8 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C8");
            this.RobotName_C5 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C5");
            this.RobotName_C3 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C3");

            AvailableRobotModels = new ExtendedObservableCollection<string>();
            AvailableRobotModels.Add(RobotName_Unknown);
            AvailableRobotModels.Add(RobotName_PF400);
            AvailableRobotModels.Add(RobotName_PF3400);
            AvailableRobotModels.Add(RobotName_C3);
            AvailableRobotModels.Add(RobotName_C5);
            AvailableRobotModels.Add(RobotName_C8);
            AvailableRobotModels.Add(RobotName_C10);

            // Created empty before InitializeCadResources, which compares its current contents
            // with the available resources.
            CadResources = new ExtendedObservableCollection<VisualResource>();

            // The model is chosen before the option lists are built, so each Initialize*Selections
            // call can tell which model is active and read its stored details.
            InitializeCadResources();
            // The SelectedRobotModel setter runs UpdateToolFromKinematicModel here, before any
            // option selection field has been assigned.
            SetInitialRobotSelection();
            InitializePF400Options();
            InitializePF3400Options();
            InitializeC3Options();
            InitializeC5Options();
            InitializeC10Options();
            InitializeC8Options();
            // Runs last, so the stored tool replaces whatever the model and head setters computed
            // during construction.
            InitializeTool();
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// Public so the list can be refreshed after construction. It syncs by difference rather
        /// than rebuilding, so entries that remain keep their place. Example: displayed {B, D} and
        /// available {A, B, C} give itemsToAdd {A, C} and itemsToRemove {D}. After the adds the
        /// list is B, D, A, C, and after the removal it is B, A, C.
        /// </summary>
        public void InitializeCadResources()
        {
            var availableResources = visualResourceManager.AvailableResources;
            // Both sets are snapshotted with ToArray before editing, so the loops below never
            // enumerate CadResources while it changes.
            var displayedResources = CadResources.ToArray();
            // Contains uses VisualResource's equality, so whether an entry counts as the same
            // resource depends on how that type defines equality.
            var itemsToAdd = (availableResources.Where(r => !displayedResources.Contains(r))).ToArray();
            var itemsToRemove = (displayedResources.Where(r => !availableResources.Contains(r))).ToArray();

            foreach (var item in itemsToAdd)
            {
                CadResources.Add(item);
            }
            foreach (var item in itemsToRemove)
            {
                CadResources.Remove(item);
            }

            //Are there any changes?
            if (itemsToAdd.Any() || itemsToRemove.Any())
            {
                // Raised only when something was added or removed; an unchanged list sends no
                // collection-level notification.
                OnPropertyChanged(nameof(CadResources));
            }
        }

        /// <summary>
        /// Without a stored descriptor, the model stays Unknown. Each check overwrites the previous
        /// result, so when more than one predicate matches, the last match wins in the order
        /// PF3400, C10, C8, C5, PF400, C3. For example, a descriptor reported as both PF400 and C3
        /// ends up as C3.
        /// </summary>
        private void SetInitialRobotSelection()
        {
            var descriptor = robotDescriptorContext.RobotDescriptor;
            String robotModel = RobotName_Unknown;
            if (descriptor != null)
            {
                if (KinematicSolverUtils.IsPf3400Robot(descriptor))
                {
                    robotModel = RobotName_PF3400;
                }
                if (KinematicSolverUtils.IsC10Robot(descriptor))
                {
                    robotModel = RobotName_C10;
                }
                if (KinematicSolverUtils.IsC8Robot(descriptor))
                {
                    robotModel = RobotName_C8;
                }
                if (KinematicSolverUtils.IsC5Robot(descriptor))
                {
                    robotModel = RobotName_C5;
                }
                if (KinematicSolverUtils.IsPf400Robot(descriptor))
                {
                    robotModel = RobotName_PF400;
                }
                if (KinematicSolverUtils.IsC3Robot(descriptor))
                {
                    robotModel = RobotName_C3;
                }
            }
            // Assigned through the property so the tool update and flag notifications run.
            // Repeating the current text changes nothing.
            SelectedRobotModel = robotModel;
        }

        /// <summary>
        /// Builds the PF400 option lists from translated enumeration names and then fills the
        /// selections with the same kind of names, so each selection matches an entry of its list.
        /// </summary>
        private void InitializePF400Options()
        {
            PF400Sizes = new ExtendedObservableCollection<string>();
            PF400Sizes.Add(TranslateEnumeration(PF400Size.Standard));
            PF400Sizes.Add(TranslateEnumeration(PF400Size.Extended));

            PF400TransverseLengths = new ExtendedObservableCollection<string>();
            PF400TransverseLengths.Add(TranslateEnumeration(PF400TransverseLength.None));
            PF400TransverseLengths.Add(TranslateEnumeration(PF400TransverseLength.OneMeter));
            PF400TransverseLengths.Add(TranslateEnumeration(PF400TransverseLength.OnePointFiveMeter));
            PF400TransverseLengths.Add(TranslateEnumeration(PF400TransverseLength.TwoMeter));

            PF400TransverseMounts = new ExtendedObservableCollection<string>();
            PF400TransverseMounts.Add(TranslateEnumeration(PF400TransverseMount.Rotated));
            PF400TransverseMounts.Add(TranslateEnumeration(PF400TransverseMount.Standard));

            PF400ZColumnLengths = new ExtendedObservableCollection<string>();
            PF400ZColumnLengths.Add(TranslateEnumeration(PF400ZColumnLength.Medium));
            PF400ZColumnLengths.Add(TranslateEnumeration(PF400ZColumnLength.Short));
            PF400ZColumnLengths.Add(TranslateEnumeration(PF400ZColumnLength.Tall));

            PF400Heads = new ExtendedObservableCollection<string>();
            PF400Heads.Add(TranslateEnumeration(PF400Head.None));
            PF400Heads.Add(TranslateEnumeration(PF400Head.Generic));
            PF400Heads.Add(TranslateEnumeration(PF400Head.SingleHead23N));

            InitializePF400Selections();
        }

        /// <summary>
        /// With PF400 selected, the values come from the stored descriptor. Otherwise fixed
        /// defaults are used, so switching to PF400 later starts from Standard size and the
        /// SingleHead23N head.
        /// </summary>
        private void InitializePF400Selections()
        {
            if (IsPF400Selected)
            {
                // The solver splits the stored descriptor into its PF400 parts. Each part is
                // translated to display text so it matches a list entry.
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.GetPF400DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out PF400ZColumnLength pf400ZColumnLength,
                    out PF400Size pf400Size,
                    out PF400TransverseLength pf400TransverseLength,
                    out PF400TransverseMount pf400TransverseMount,
                    out PF400Head pf400Head);

                SelectedPF400ZColumnLength = TranslateEnumeration(pf400ZColumnLength);
                SelectedPF400Size = TranslateEnumeration(pf400Size);
                SelectedPF400TransverseLength = TranslateEnumeration(pf400TransverseLength);
                SelectedPF400TransverseMount = TranslateEnumeration(pf400TransverseMount);
                // The head is assigned last because its setter rebuilds the descriptor to get a
                // tool. By then the column, size, rail and mount already hold the stored values.
                SelectedPF400Head = TranslateEnumeration(pf400Head);
            }
            else
            {
                SelectedPF400ZColumnLength = TranslateEnumeration(PF400ZColumnLength.Medium);
                SelectedPF400Size = TranslateEnumeration(PF400Size.Standard);
                SelectedPF400TransverseLength = TranslateEnumeration(PF400TransverseLength.None);
                SelectedPF400TransverseMount = TranslateEnumeration(PF400TransverseMount.Rotated);
                SelectedPF400Head = TranslateEnumeration(PF400Head.SingleHead23N);
            }
        }

        /// <summary>
        /// Same pattern as PF400 but without a size list, and the head list adds DualHead23N and
        /// SingleHead60N.
        /// </summary>
        private void InitializePF3400Options()
        {
            PF3400TransverseLengths = new ExtendedObservableCollection<string>();
            PF3400TransverseLengths.Add(TranslateEnumeration(PF3400TransverseLength.None));
            PF3400TransverseLengths.Add(TranslateEnumeration(PF3400TransverseLength.OneMeter));
            PF3400TransverseLengths.Add(TranslateEnumeration(PF3400TransverseLength.OnePointFiveMeter));
            PF3400TransverseLengths.Add(TranslateEnumeration(PF3400TransverseLength.TwoMeter));

            PF3400TransverseMounts = new ExtendedObservableCollection<string>();
            PF3400TransverseMounts.Add(TranslateEnumeration(PF3400TransverseMount.Rotated));
            PF3400TransverseMounts.Add(TranslateEnumeration(PF3400TransverseMount.Standard));

            PF3400ZColumnLengths = new ExtendedObservableCollection<string>();
            PF3400ZColumnLengths.Add(TranslateEnumeration(PF3400ZColumnLength.Medium));
            PF3400ZColumnLengths.Add(TranslateEnumeration(PF3400ZColumnLength.Short));
            PF3400ZColumnLengths.Add(TranslateEnumeration(PF3400ZColumnLength.Tall));

            PF3400Heads = new ExtendedObservableCollection<string>();
            PF3400Heads.Add(TranslateEnumeration(PF3400Head.None));
            PF3400Heads.Add(TranslateEnumeration(PF3400Head.Generic));
            PF3400Heads.Add(TranslateEnumeration(PF3400Head.SingleHead23N));
            PF3400Heads.Add(TranslateEnumeration(PF3400Head.DualHead23N));
            PF3400Heads.Add(TranslateEnumeration(PF3400Head.SingleHead60N));

            InitializePF3400Selections();
        }

        /// <summary>
        /// Reads the stored PF3400 details only when that model is selected. Otherwise the defaults
        /// are Medium column, no rail (None), Rotated mount and the SingleHead23N head.
        /// </summary>
        private void InitializePF3400Selections()
        {
            if (IsPF3400Selected)
            {
                // Same solver class as PF400, with no size among the outputs.
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.GetPF3400DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out PF3400ZColumnLength pf3400ZColumnLength,
                    out PF3400TransverseLength pf3400TransverseLength,
                    out PF3400TransverseMount pf3400TransverseMount,
                    out PF3400Head pf3400Head);

                SelectedPF3400ZColumnLength = TranslateEnumeration(pf3400ZColumnLength);
                SelectedPF3400TransverseLength = TranslateEnumeration(pf3400TransverseLength);
                SelectedPF3400TransverseMount = TranslateEnumeration(pf3400TransverseMount);
                // Set last so the tool recomputed by the head setter sees the stored column, rail
                // and mount.
                SelectedPF3400Head = TranslateEnumeration(pf3400Head);
            }
            else
            {
                SelectedPF3400ZColumnLength = TranslateEnumeration(PF3400ZColumnLength.Medium);
                SelectedPF3400TransverseLength = TranslateEnumeration(PF3400TransverseLength.None);
                SelectedPF3400TransverseMount = TranslateEnumeration(PF3400TransverseMount.Rotated);
                SelectedPF3400Head = TranslateEnumeration(PF3400Head.SingleHead23N);
            }
        }

        /// <summary>
        /// Same pattern as PF400, with a size list and the five-entry head list.
        /// </summary>
        private void InitializeC3Options()
        {
            C3TransverseLengths = new ExtendedObservableCollection<string>();
            C3TransverseLengths.Add(TranslateEnumeration(C3TransverseLength.None));
            C3TransverseLengths.Add(TranslateEnumeration(C3TransverseLength.OneMeter));
            C3TransverseLengths.Add(TranslateEnumeration(C3TransverseLength.OnePointFiveMeter));
            C3TransverseLengths.Add(TranslateEnumeration(C3TransverseLength.TwoMeter));

            C3TransverseMounts = new ExtendedObservableCollection<string>();
            C3TransverseMounts.Add(TranslateEnumeration(C3TransverseMount.Rotated));
            C3TransverseMounts.Add(TranslateEnumeration(C3TransverseMount.Standard));

            C3Sizes = new ExtendedObservableCollection<string>();
            C3Sizes.Add(TranslateEnumeration(C3Size.Standard));
            C3Sizes.Add(TranslateEnumeration(C3Size.Extended));

            C3ZColumnLengths = new ExtendedObservableCollection<string>();
            C3ZColumnLengths.Add(TranslateEnumeration(C3ZColumnLength.Medium));
            C3ZColumnLengths.Add(TranslateEnumeration(C3ZColumnLength.Short));
            C3ZColumnLengths.Add(TranslateEnumeration(C3ZColumnLength.Tall));

            C3Heads = new ExtendedObservableCollection<string>();
            C3Heads.Add(TranslateEnumeration(C3Head.None));
            C3Heads.Add(TranslateEnumeration(C3Head.Generic));
            C3Heads.Add(TranslateEnumeration(C3Head.SingleHead23N));
            C3Heads.Add(TranslateEnumeration(C3Head.DualHead23N));
            C3Heads.Add(TranslateEnumeration(C3Head.SingleHead60N));

            InitializeC3Selections();
        }

        /// <summary>
        /// Reads the stored C3 details only when that model is selected. Otherwise the defaults are
        /// no rail (None), Rotated mount, Medium column, Standard size and the SingleHead23N head.
        /// </summary>
        private void InitializeC3Selections()
        {
            if (IsC3Selected)
            {
                // C3 details also come from SolverPRRR, in the same output order as PF400.
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.GetC3DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out C3ZColumnLength c3ZColumnLength,
                    out C3Size c3Size,
                    out C3TransverseLength c3TransverseLength,
                    out C3TransverseMount c3TransverseMount,
                    out C3Head c3Head);

                SelectedC3TransverseLength = TranslateEnumeration(c3TransverseLength);
                SelectedC3TransverseMount = TranslateEnumeration(c3TransverseMount);
                SelectedC3ZColumnLength = TranslateEnumeration(c3ZColumnLength);
                SelectedC3Size = TranslateEnumeration(c3Size);
                // Set last so the tool recomputed by the head setter sees every other stored C3
                // value.
                SelectedC3Head = TranslateEnumeration(c3Head);
            }
            else
            {
                SelectedC3TransverseLength = TranslateEnumeration(C3TransverseLength.None);
                SelectedC3TransverseMount = TranslateEnumeration(C3TransverseMount.Rotated);
                SelectedC3ZColumnLength = TranslateEnumeration(C3ZColumnLength.Medium);
                SelectedC3Size = TranslateEnumeration(C3Size.Standard);
                SelectedC3Head = TranslateEnumeration(C3Head.SingleHead23N);
            }
        }

        /// <summary>
        /// Same pattern as PF3400, except that the mount list holds a single entry.
        /// </summary>
        private void InitializeC5Options()
        {
            C5TransverseLengths = new ExtendedObservableCollection<string>();
            C5TransverseLengths.Add(TranslateEnumeration(C5TransverseLength.None));
            C5TransverseLengths.Add(TranslateEnumeration(C5TransverseLength.OneMeter));
            C5TransverseLengths.Add(TranslateEnumeration(C5TransverseLength.OnePointFiveMeter));
            C5TransverseLengths.Add(TranslateEnumeration(C5TransverseLength.TwoMeter));

            // Unlike the other mount lists, C5 has no Rotated entry. Standard is the only choice
            // and also the default below.
            C5TransverseMounts = new ExtendedObservableCollection<string>();
            C5TransverseMounts.Add(TranslateEnumeration(C5TransverseMount.Standard));

            C5ZColumnLengths = new ExtendedObservableCollection<string>();
            C5ZColumnLengths.Add(TranslateEnumeration(C5ZColumnLength.Medium));
            C5ZColumnLengths.Add(TranslateEnumeration(C5ZColumnLength.Short));
            C5ZColumnLengths.Add(TranslateEnumeration(C5ZColumnLength.Tall));

            C5Heads = new ExtendedObservableCollection<string>();
            C5Heads.Add(TranslateEnumeration(C5Head.None));
            C5Heads.Add(TranslateEnumeration(C5Head.Generic));
            C5Heads.Add(TranslateEnumeration(C5Head.SingleHead23N));
            C5Heads.Add(TranslateEnumeration(C5Head.DualHead23N));
            C5Heads.Add(TranslateEnumeration(C5Head.SingleHead60N));

            InitializeC5Selections();
        }

        /// <summary>
        /// Reads the stored C5 details only when that model is selected. Otherwise the defaults are
        /// no rail (None), Medium column, Standard mount and the SingleHead23N head.
        /// </summary>
        private void InitializeC5Selections()
        {
            if (IsC5Selected)
            {
                // C5 details come from SolverRPRR, not the SolverPRRR used for PF400, PF3400 and
                // C3.
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverRPRR.GetC5DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out C5ZColumnLength c5ZColumnLength,
                    out C5TransverseLength c5TransverseLength,
                    out C5TransverseMount c5TransverseMount,
                    out C5Head c5Head);

                SelectedC5TransverseLength = TranslateEnumeration(c5TransverseLength);
                SelectedC5TransverseMount = TranslateEnumeration(c5TransverseMount);
                SelectedC5ZColumnLength = TranslateEnumeration(c5ZColumnLength);
                // Set last so the tool recomputed by the head setter sees the stored rail, mount
                // and column.
                SelectedC5Head = TranslateEnumeration(c5Head);
            }
            else
            {
                SelectedC5TransverseLength = TranslateEnumeration(C5TransverseLength.None);
                SelectedC5TransverseMount = TranslateEnumeration(C5TransverseMount.Standard);
                SelectedC5ZColumnLength = TranslateEnumeration(C5ZColumnLength.Medium);
                SelectedC5Head = TranslateEnumeration(C5Head.SingleHead23N);
            }
        }

        /// <summary>
        /// Column, head and outer-link lists only. C10 has no rail, mount or size.
        /// </summary>
        private void InitializeC10Options()
        {
            C10ZColumnLengths = new ExtendedObservableCollection<string>();
            C10ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Medium));
            C10ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Short));
            C10ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Tall));

            C10Heads = new ExtendedObservableCollection<string>();
            C10Heads.Add(TranslateEnumeration(C10Head.None));
            C10Heads.Add(TranslateEnumeration(C10Head.Generic));
            C10Heads.Add(TranslateEnumeration(C10Head.SingleHead23N));
            C10Heads.Add(TranslateEnumeration(C10Head.DualHead23N));
            C10Heads.Add(TranslateEnumeration(C10Head.SingleHead60N));

            C10OuterLinks = new ExtendedObservableCollection<string>();
            C10OuterLinks.Add(TranslateEnumeration(C10OuterLink.Below));
            C10OuterLinks.Add(TranslateEnumeration(C10OuterLink.Above));

            InitializeC10Selections();
        }

        /// <summary>
        /// Reads the stored C10 details only when that model is selected. Otherwise the defaults
        /// are Medium column, Below outer link and the SingleHead23N head.
        /// </summary>
        private void InitializeC10Selections()
        {
            if (IsC10Selected)
            {
                // Uses SolverRPRR, as C5 does, and yields only column length, head and outer link.
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverRPRR.GetC10DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out CSeriesZColumnLength c10ZColumnLength,
                    out C10Head C10Head,
                    out C10OuterLink c10OuterLink);

                SelectedC10ZColumnLength = TranslateEnumeration(c10ZColumnLength);
                SelectedC10Head = TranslateEnumeration(C10Head);
                SelectedC10OuterLink = TranslateEnumeration(c10OuterLink);
            }
            else
            {
                // Defaults used when C10 is not the stored model; Medium column as for every other
                // model.
                SelectedC10ZColumnLength = TranslateEnumeration(CSeriesZColumnLength.Medium);
                SelectedC10Head = TranslateEnumeration(C10Head.SingleHead23N);
                SelectedC10OuterLink = TranslateEnumeration(C10OuterLink.Below);
            }
        }

        /// <summary>
        /// The C8 options consist of the column list alone.
        /// </summary>
        private void InitializeC8Options()
        {
            C8ZColumnLengths = new ExtendedObservableCollection<string>();
            C8ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Medium));
            C8ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Short));
            C8ZColumnLengths.Add(TranslateEnumeration(CSeriesZColumnLength.Tall));

            InitializeC8Selections();
        }

        /// <summary>
        /// Reads the column length from SolverRP4R when C8 is the stored model, and otherwise uses
        /// Medium. No C8 setter recomputes the tool, so C8 gets a fresh default tool only through
        /// the SelectedRobotModel setter.
        /// </summary>
        private void InitializeC8Selections()
        {

            if (IsC8Selected)
            {
                Ralvenia.Common.Communication.Controllers.Kinematics.SolverRP4R.GetC8DescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out CSeriesZColumnLength c8ZColumnLength);

                SelectedC8ZColumnLength = TranslateEnumeration(c8ZColumnLength);
            }
            else
            {
                SelectedC8ZColumnLength = TranslateEnumeration(CSeriesZColumnLength.Medium);
            }
        }

        private void InitializeTool()
        {
            // Wraps the context's ToolTransformation in a new GplTransform and assigns it through
            // the property, so change notification fires when UpdateValue sees a new value.
            DefaultTool = new GplTransform(robotDescriptorContext.ToolTransformation);
        }

        /// <summary>
        /// Builds a descriptor from the current selections and, if the kinematic service supports
        /// it, takes that descriptor's default tool. With Unknown selected, BuildDescriptor returns
        /// null. That case and an unsupported descriptor both return early, and DefaultTool keeps
        /// its previous value instead of being cleared.
        /// </summary>
        private void UpdateToolFromKinematicModel()
        {
            var descriptor = BuildDescriptor();
            if (descriptor == null)
                return;

            if (!kinematicService.IsSupported(descriptor))
                return;

            DefaultTool = kinematicService.GetDefaultTool(descriptor);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Selects the model from the stored descriptor, then reloads every model's selections, then
        /// the stored tool. With the model set first, each Initialize*Selections reads the stored
        /// details for that model. Loading the tool last makes it win over any default computed
        /// when the model or a head changes.
        /// </summary>
        public void Update()
        {
            // Only selections and the tool are refreshed. The option lists and
            // AvailableRobotModels built in the constructor stay as they are, and CadResources
            // changes only when InitializeCadResources is called.
            SetInitialRobotSelection();
            InitializePF400Selections();
            InitializePF3400Selections();
            InitializeC3Selections();
            InitializeC5Selections();
            InitializeC10Selections();
            InitializeC8Selections();
            InitializeTool();
        }

        /// <summary>
        /// Each model block converts the selected display strings back to enumeration values and
        /// calls that model's factory. The blocks are separate ifs that each overwrite result, so
        /// the block of whichever model flag is true supplies the descriptor. It reads the backing
        /// fields directly, so a model never stored in the context is built from the defaults set
        /// at initialisation.
        /// </summary>
        public RobotDescriptor BuildDescriptor()
        {
            RobotDescriptor result = null;

            if (IsPF400Selected)
            {
                // TranslateFromEnumeration maps display text back to an enum value, so it expects
                // a string produced by TranslateEnumeration for the same type.
                var pf400ZColumnLength = TranslateFromEnumeration<PF400ZColumnLength>(selectedPF400ZColumnLength);
                var pf400Size = TranslateFromEnumeration<PF400Size>(selectedPf400Size);
                var pf400TransverseLength = TranslateFromEnumeration<PF400TransverseLength>(selectedPF400TransverseLength);
                var pf400TransverseMount = TranslateFromEnumeration<PF400TransverseMount>(selectedPF400TransverseMount);
                var pf400Head = TranslateFromEnumeration<PF400Head>(selectedPF400Head);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.CreatePF400RobotDescriptor(pf400ZColumnLength, pf400Size,
                    pf400TransverseLength, pf400TransverseMount, pf400Head);
            }

            if (IsPF3400Selected)
            {
                // PF3400 is built without a size, matching the values its Get...DescriptorDetails
                // call returns.
                var pf3400ZColumnLength = TranslateFromEnumeration<PF3400ZColumnLength>(selectedPF3400ZColumnLength);
                var pf3400TransverseLength = TranslateFromEnumeration<PF3400TransverseLength>(selectedPF3400TransverseLength);
                var pf3400TransverseMount = TranslateFromEnumeration<PF3400TransverseMount>(selectedPF3400TransverseMount);
                var pf3400Head = TranslateFromEnumeration<PF3400Head>(selectedPF3400Head);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.CreatePF3400RobotDescriptor(pf3400ZColumnLength,
                    pf3400TransverseLength, pf3400TransverseMount, pf3400Head);
            }

            if (IsC3Selected)
            {
                // C3 reuses the SolverPRRR factory family and passes size, rail, mount and head in
                // the same order as PF400.
                var c3ZColumnLength = TranslateFromEnumeration<C3ZColumnLength>(selectedC3ZColumnLength);
                var c3TransverseLength = TranslateFromEnumeration<C3TransverseLength>(selectedC3TransverseLength);
                var c3TransverseMount = TranslateFromEnumeration<C3TransverseMount>(selectedC3TransverseMount);
                var c3Size = TranslateFromEnumeration<C3Size>(selectedC3Size);
                var c3Head = TranslateFromEnumeration<C3Head>(selectedC3Head);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverPRRR.CreateC3RobotDescriptor(c3ZColumnLength, c3Size,
                    c3TransverseLength, c3TransverseMount, c3Head);
            }

            if (IsC5Selected)
            {
                // C5 is built through SolverRPRR, the same class its stored details are read from.
                var c5ZColumnLength = TranslateFromEnumeration<C5ZColumnLength>(selectedC5ZColumnLength);
                var c5TransverseLength = TranslateFromEnumeration<C5TransverseLength>(selectedC5TransverseLength);
                var c5TransverseMount = TranslateFromEnumeration<C5TransverseMount>(selectedC5TransverseMount);
                var c5Head = TranslateFromEnumeration<C5Head>(selectedC5Head);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverRPRR.CreateC5RobotDescriptor(c5ZColumnLength, c5TransverseLength,
                    c5TransverseMount, c5Head);
            }

            if (IsC10Selected)
            {
                // C10 passes only column, head and outer link to its factory.
                var c10ZColumnLength = TranslateFromEnumeration<CSeriesZColumnLength>(selectedC10ZColumnLength);
                var c10Head = TranslateFromEnumeration<C10Head>(selectedC10Head);
                var c10OuterLink = TranslateFromEnumeration<C10OuterLink>(selectedC10OuterLink);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverRPRR.CreateC10RobotDescriptor(c10ZColumnLength, c10Head, c10OuterLink);
            }

            if (IsC8Selected)
            {
                // C8 needs nothing but the column length.
                var c8ZColumnLength = TranslateFromEnumeration<CSeriesZColumnLength>(selectedC8ZColumnLength);

                result = Ralvenia.Common.Communication.Controllers.Kinematics.SolverRP4R.CreateC8RobotDescriptor(c8ZColumnLength);
            }

            // Null when no model flag matched, which includes the Unknown selection.
            return result;
        }

        #endregion
    }
}
