namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Settings.DefaultRobot
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Controllers;
    using Ralvenia.Common.Communication.Controllers.Context;
    using Ralvenia.Common.Communication.Controllers.Kinematics;
    using Ralvenia.Common.Communication.Drawing.Robots;
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.VirtualDisplays;
    using Ralvenia.Common.Communication.Util.Kinematics;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Helpers;

    /// <summary>
    /// The <see cref="DefaultRobotConfigurationViewModel" /> is used to change the default CALVOBEX robot
    /// </summary>
    public class DefaultRobotConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// A reference to the kinematic service
        /// </summary>
        private readonly IKinematicService kinematicService;

        /// <summary>
        /// A reference to the robot descriptor context
        /// </summary>
        private readonly IRobotDescriptorContext robotDescriptorContext;

        /// <summary>
        /// A reference to the connection manager
        /// </summary>
        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// A reference to the virtual display manager
        /// </summary>
        private readonly VirtualDisplayManager virtualDisplayManager;

        /// <summary>
        /// A translation for no known robot
        /// </summary>
        private readonly string RobotName_Unknown;

        /// <summary>
        /// A translation for PF400 robots
        /// </summary>
        private readonly string RobotName_PF400;

        /// <summary>
        /// A translation for PF3400 robots
        /// </summary>
        private readonly string RobotName_PF3400;

        /// <summary>
        /// A translation for C10 robots
        /// </summary>
        private readonly string RobotName_C10;

        /// <summary>
        /// A translation for C8 robots
        /// </summary>
        private readonly string RobotName_C8;

        /// <summary>
        /// A translation for C5 robots
        /// </summary>
        private readonly string RobotName_C5;

        /// <summary>
        /// A translation for C3 robots
        /// </summary>
        private readonly string RobotName_C3;

        /// <summary>
        /// The actively selected robot
        /// </summary>
        private string robotModel;

        /// <summary>
        /// The default tool
        /// </summary>
        private GplTransform defaultTool;

        /// <summary>
        /// The active pf400 size
        /// </summary>
        private string selectedPf400Size;

        /// <summary>
        /// The active PF400 transverse length
        /// </summary>
        private string selectedPF400TransverseLength;

        /// <summary>
        /// The active PF400 transverse mount
        /// </summary>
        private string selectedPF400TransverseMount;

        /// <summary>
        /// The active PF400 Z column length
        /// </summary>
        private string selectedPF400ZColumnLength;

        /// <summary>
        /// The active PF400 head
        /// </summary>
        private string selectedPF400Head;

        /// <summary>
        /// The active PF3400 transverse length
        /// </summary>
        private string selectedPF3400TransverseLength;

        /// <summary>
        /// The active PF3400 transverse mount
        /// </summary>
        private string selectedPF3400TransverseMount;

        /// <summary>
        /// The active PF3400 Z column length
        /// </summary>
        private string selectedPF3400ZColumnLength;

        /// <summary>
        /// The active PF3400 head
        /// </summary>
        private string selectedPF3400Head;

        /// <summary>
        /// The active C3 size
        /// </summary>
        private string selectedC3Size;

        /// <summary>
        /// The active C3 column length
        /// </summary>
        private string selectedC3ZColumnLength;

        /// <summary>
        /// The active C3 head
        /// </summary>
        private string selectedC3Head;

        /// <summary>
        /// The active C5 column length
        /// </summary>
        private string selectedC5ZColumnLength;

        /// <summary>
        /// The active C5 head
        /// </summary>
        private string selectedC5Head;

        /// <summary>
        /// The active C10 column length
        /// </summary>
        private string selectedC10ZColumnLength;

        /// <summary>
        /// The active C10 head
        /// </summary>
        private string selectedC10Head;

        /// <summary>
        /// The selected c10 outer link
        /// </summary>
        private string selectedC10OuterLink;

        /// <summary>
        /// The active C8 Z column length
        /// </summary>
        private string selectedC8ZColumnLength;

        /// <summary>
        /// Is the UI able to allow editting
        /// </summary>
        public bool CanChangeDefaultRobotConfiguration => !connectionManager.IsConnected;

        /// <summary>
        /// Gets or sets the action called to close the dialog
        /// </summary>
        public Action OnClose { get; set; }

        /// <summary>
        /// Gets or sets a command to close the dialog
        /// </summary>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// Gets a command to update the default robot
        /// </summary>
        public DelegateCommand UpdateDefaultRobotCommand { get; private set; }

        /// <summary>
        /// Gets the available robot options
        /// </summary>
        public ExtendedObservableCollection<string> AvailableRobotModels { get; private set; }

        /// <summary>
        /// Gets or sets the active robot model
        /// </summary>
        public string SelectedRobotModel
        {
            // Returns the translated display name, not an enum, so every IsXSelected flag compares
            // against the translated strings captured in the constructor.
            get => robotModel;
            set
            {
                // The follow-up work runs only when UpdateValue reports a change, so assigning the
                // same name again leaves DefaultTool untouched.
                if (UpdateValue(value, ref robotModel))
                {
                    // The tool is recomputed before the IsXSelected notifications are raised. By
                    // the time bound panels react, DefaultTool already matches the new model and
                    // its current head selection.
                    UpdateToolFromKinematicModel();

                    // These flags are computed from SelectedRobotModel and have no setters, so
                    // they must be announced here. Otherwise the per-model option panels would not
                    // show or hide.
                    OnPropertyChanged("IsPF400Selected");
                    OnPropertyChanged("IsPF3400Selected");
                    OnPropertyChanged("IsC3Selected");
                    OnPropertyChanged("IsC5Selected");
                    OnPropertyChanged("IsC10Selected");
                    OnPropertyChanged("IsC8Selected");

                    // The null-conditional is needed because this setter first runs from
                    // SetInitialRobotSelection in the constructor, before InitializeCommands has
                    // created the command.
                    UpdateDefaultRobotCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default user tool
        /// </summary>
        public GplTransform DefaultTool
        {
            get => defaultTool;
            // Both the kinematic model and the descriptor context's ToolTransformation write here.
            // Whichever assignment runs last wins.
            set => UpdateValue(value, ref defaultTool);
        }

        /// <summary>
        /// Gets the flag indicatingthe unknown robot is active
        /// </summary>
        public bool IsUnknownSelected => SelectedRobotModel == RobotName_Unknown;

        #region PF400

        /// <summary>
        /// Gets the flag indicating the pf400 robot is active
        /// </summary>
        public bool IsPF400Selected => SelectedRobotModel == RobotName_PF400;

        /// <summary>
        /// Gets the pf400 size options
        /// </summary>
        public ExtendedObservableCollection<string> PF400Sizes { get; private set; }

        /// <summary>
        /// Gets or sets the active pf400 size
        /// </summary>
        public string SelectedPF400Size
        {
            get => selectedPf400Size;
            // This option does not trigger a tool update, unlike the head setters. The size only
            // reaches the context through BuildDescriptor when the update command runs.
            set => UpdateValue(value, ref selectedPf400Size);
        }

        /// <summary>
        /// Gets the pf400 transverse length options
        /// </summary>
        public ExtendedObservableCollection<string> PF400TransverseLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active PF400 transverse length
        /// </summary>
        public string SelectedPF400TransverseLength
        {
            get => selectedPF400TransverseLength;
            set
            {
                // The rail flag depends on this value, so it is only re-announced when the length
                // actually changes.
                if (UpdateValue(value, ref selectedPF400TransverseLength))
                {
                    OnPropertyChanged("IsPF400TransverseRailSelected");
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating a transverse length is selected
        /// </summary>
        public bool IsPF400TransverseRailSelected =>
            SelectedPF400TransverseLength != TranslateEnumeration(PF400TransverseLength.None);

        /// <summary>
        /// Gets the pf400 transverse mount options
        /// </summary>
        public ExtendedObservableCollection<string> PF400TransverseMounts { get; private set; }

        /// <summary>
        /// Gets or sets the active PF400 transverse mount
        /// </summary>
        public string SelectedPF400TransverseMount
        {
            get => selectedPF400TransverseMount;
            // The mount is only consumed by BuildDescriptor and does not affect the default tool
            // shown in the dialog.
            set => UpdateValue(value, ref selectedPF400TransverseMount);
        }

        /// <summary>
        /// Gets the pf400 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> PF400ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active PF400 Z length
        /// </summary>
        public string SelectedPF400ZColumnLength
        {
            get => selectedPF400ZColumnLength;
            // Column length is only read by BuildDescriptor, so changing it does not recompute
            // DefaultTool.
            set => UpdateValue(value, ref selectedPF400ZColumnLength);
        }

        /// <summary>
        /// Gets the pf400 head options
        /// </summary>
        public ExtendedObservableCollection<string> PF400Heads { get; private set; }

        /// <summary>
        /// Gets or sets the active PF400 head
        /// </summary>
        public string SelectedPF400Head
        {
            get => selectedPF400Head;
            set
            {
                // The tool is only recomputed while PF400 is the active model. This lets the
                // initializers load PF400 defaults in the background without overwriting the tool
                // of another selected robot.
                if (UpdateValue(value, ref selectedPF400Head) && IsPF400Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected pf400 head resource
        /// </summary>
        public VirtualResource SelectedPF400HeadResource
        {
            get
            {
                // The identifier is stored in the descriptor context per robot type rather than in
                // this view model. The selection therefore survives switching models and is shared
                // with anything else reading the context.
                var identifier = robotDescriptorContext.GetCustomHeadResourceIdentifier<SollaRa400Robot>();
                // This yields null when no CAD resource has the stored identifier, for example
                // when none was chosen or the resource is no longer offered.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Writes are ignored unless PF400 is the active model, so a binding on a hidden
                // panel cannot change another robot's head.
                if (IsPF400Selected)
                {
                    robotDescriptorContext.SetCustomHeadResourceIdentifier<SollaRa400Robot>(
                        value?.Identifier ?? string.Empty);
                    // Raised manually because the value lives in the context, not in a backing
                    // field that UpdateValue could compare.
                    OnPropertyChanged("SelectedPF400HeadResource");
                }
            }
        }
        #endregion

        #region PF3400

        /// <summary>
        /// Gets the flag indicating the pf3400 robot is active
        /// </summary>
        public bool IsPF3400Selected => SelectedRobotModel == RobotName_PF3400;

        /// <summary>
        /// Gets the pf3400 transverse length options
        /// </summary>
        public ExtendedObservableCollection<string> PF3400TransverseLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active pf3400 transverse length
        /// </summary>
        public string SelectedPF3400TransverseLength
        {
            get => selectedPF3400TransverseLength;
            set
            {
                if (UpdateValue(value, ref selectedPF3400TransverseLength))
                {
                    // The rail flag is derived from this value and has no setter of its own, so it
                    // is raised here.
                    OnPropertyChanged("IsPF3400TransverseRailSelected");
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating a valid transverse length is selected
        /// </summary>
        public bool IsPF3400TransverseRailSelected =>
            SelectedPF3400TransverseLength != TranslateEnumeration(PF3400TransverseLength.None);

        /// <summary>
        /// Gets the pf3400 transverse mount options
        /// </summary>
        public ExtendedObservableCollection<string> PF3400TransverseMounts { get; private set; }

        /// <summary>
        /// Gets or sets the active pf3400 transverse mount
        /// </summary>
        public string SelectedPF3400TransverseMount
        {
            get => selectedPF3400TransverseMount;
            set => UpdateValue(value, ref selectedPF3400TransverseMount);
        }

        /// <summary>
        /// Gets the pf3400 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> PF3400ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active pf3400 Z length
        /// </summary>
        public string SelectedPF3400ZColumnLength
        {
            get => selectedPF3400ZColumnLength;
            // Column length is used only when a descriptor is built and does not change
            // DefaultTool.
            set => UpdateValue(value, ref selectedPF3400ZColumnLength);
        }

        /// <summary>
        /// Gets the pf3400 head options
        /// </summary>
        public ExtendedObservableCollection<string> PF3400Heads { get; private set; }

        /// <summary>
        /// Gets or sets the active pf3400 head
        /// </summary>
        public string SelectedPF3400Head
        {
            get => selectedPF3400Head;
            set
            {
                if (UpdateValue(value, ref selectedPF3400Head) & IsPF3400Selected)
                {
                    // The tool follows the head only while PF3400 is the active model, so loading
                    // defaults for an inactive model leaves the tool alone.
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected pf3400 head resource
        /// </summary>
        public VirtualResource SelectedPF3400HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.GetCustomHeadResourceIdentifier<SollaRa3400Robot>();
                // Returns null when the identifier stored for this robot type matches no offered
                // resource.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Ignored unless PF3400 is active, so each robot type keeps its own custom head
                // identifier.
                if (IsPF3400Selected)
                {
                    // A null resource is stored as an empty identifier.
                    robotDescriptorContext.SetCustomHeadResourceIdentifier<SollaRa3400Robot>(
                        value?.Identifier ?? string.Empty);
                    OnPropertyChanged("SelectedPF3400HeadResource");
                }
            }
        }
        #endregion

        #region C3

        /// <summary>
        /// Gets the flag indicating the C3 robot is active
        /// </summary>
        public bool IsC3Selected => SelectedRobotModel == RobotName_C3;

        /// <summary>
        /// Gets the C3 size options
        /// </summary>
        public ExtendedObservableCollection<string> C3Sizes { get; private set; }

        /// <summary>
        /// Gets or sets the active C3 size
        /// </summary>
        public string SelectedC3Size
        {
            get => selectedC3Size;
            // Only BuildDescriptor reads the size, so the tool is not recomputed here.
            set => UpdateValue(value, ref selectedC3Size);
        }

        /// <summary>
        /// Gets the C3 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> C3ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active C3 Z length
        /// </summary>
        public string SelectedC3ZColumnLength
        {
            get => selectedC3ZColumnLength;
            set => UpdateValue(value, ref selectedC3ZColumnLength);
        }

        /// <summary>
        /// Gets the C3 head options
        /// </summary>
        public ExtendedObservableCollection<string> C3Heads { get; private set; }

        /// <summary>
        /// Gets or sets the active C3 head
        /// </summary>
        public string SelectedC3Head
        {
            get => selectedC3Head;
            set
            {
                // Recomputes the tool only while C3 is the active model.
                if (UpdateValue(value, ref selectedC3Head) && IsC3Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected C3 head resource
        /// </summary>
        public VirtualResource SelectedC3HeadResource
        {
            get
            {
                // The identifier is kept per robot type in the descriptor context.
                var identifier = robotDescriptorContext.GetCustomHeadResourceIdentifier<C3Robot>();
                // Returns null when no resource carries the stored identifier.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Writes while another model is active are dropped.
                if (IsC3Selected)
                {
                    robotDescriptorContext.SetCustomHeadResourceIdentifier<C3Robot>(value?.Identifier ?? string.Empty);
                    OnPropertyChanged("SelectedC3HeadResource");
                }
            }
        }
        #endregion

        #region C5

        /// <summary>
        /// Gets the flag indicating the C5 robot is active
        /// </summary>
        public bool IsC5Selected => SelectedRobotModel == RobotName_C5;

        /// <summary>
        /// Gets the C5 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> C5ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active C5 Z length
        /// </summary>
        public string SelectedC5ZColumnLength
        {
            get => selectedC5ZColumnLength;
            set => UpdateValue(value, ref selectedC5ZColumnLength);
        }

        /// <summary>
        /// Gets the C5 head options
        /// </summary>
        public ExtendedObservableCollection<string> C5Heads { get; private set; }

        /// <summary>
        /// Gets or sets the active C5 head
        /// </summary>
        public string SelectedC5Head
        {
            get => selectedC5Head;
            set
            {
                // Recomputes the tool only while C5 is the active model.
                if (UpdateValue(value, ref selectedC5Head) && IsC5Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected C5 head resource
        /// </summary>
        public VirtualResource SelectedC5HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.GetCustomHeadResourceIdentifier<C5Robot>();
                // Returns null when no resource carries the stored identifier.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Writes while another model is active are dropped, and null is stored as an empty
                // identifier.
                if (IsC5Selected)
                {
                    robotDescriptorContext.SetCustomHeadResourceIdentifier<C5Robot>(value?.Identifier ?? string.Empty);
                    OnPropertyChanged("SelectedC5HeadResource");
                }
            }
        }
        #endregion

        #region C10

        /// <summary>
        /// Gets the flag indicating the C10 robot is active
        /// </summary>
        public bool IsC10Selected => SelectedRobotModel == RobotName_C10;

        /// <summary>
        /// Gets the C10 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> C10ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active C10 Z length
        /// </summary>
        public string SelectedC10ZColumnLength
        {
            get => selectedC10ZColumnLength;
            set => UpdateValue(value, ref selectedC10ZColumnLength);
        }

        /// <summary>
        /// Gets the C10 head options
        /// </summary>
        public ExtendedObservableCollection<string> C10Heads { get; private set; }

        /// <summary>
        /// Gets or sets the active C10 head
        /// </summary>
        public string SelectedC10Head
        {
            get => selectedC10Head;
            set
            {
                // Recomputes the tool only while C10 is the active model.
                if (UpdateValue(value, ref selectedC10Head) && IsC10Selected)
                {
                    UpdateToolFromKinematicModel();
                }
            }
        }

        /// <summary>
        /// Gets the C10 outer link options
        /// </summary>
        public ExtendedObservableCollection<string> C10OuterLinks { get; private set; }

        /// <summary>
        /// Gets or sets the active C10 outer link length
        /// </summary>
        public string SelectedC10OuterLink
        {
            get => selectedC10OuterLink;
            // The outer link feeds BuildDescriptor but does not recompute DefaultTool, unlike the
            // head.
            set => UpdateValue(value, ref selectedC10OuterLink);
        }

        /// <summary>
        /// Gets or sets the selected C10 head resource
        /// </summary>
        public VirtualResource SelectedC10HeadResource
        {
            get
            {
                var identifier = robotDescriptorContext.GetCustomHeadResourceIdentifier<C10Robot>();
                // Returns null when no resource carries the stored identifier.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Writes while another model is active are dropped.
                if (IsC10Selected)
                {
                    robotDescriptorContext.SetCustomHeadResourceIdentifier<C10Robot>(
                        value?.Identifier ?? string.Empty);
                    OnPropertyChanged("SelectedC10HeadResource");
                }
            }
        }
        #endregion

        #region C8

        /// <summary>
        /// Gets the flag indicating the C8 robot is active
        /// </summary>
        public bool IsC8Selected => SelectedRobotModel == RobotName_C8;

        /// <summary>
        /// Gets the C8 Z length options
        /// </summary>
        public ExtendedObservableCollection<string> C8ZColumnLengths { get; private set; }

        /// <summary>
        /// Gets or sets the active C8 Z length
        /// </summary>
        public string SelectedC8ZColumnLength
        {
            get => selectedC8ZColumnLength;
            set => UpdateValue(value, ref selectedC8ZColumnLength);
        }

        /// <summary>
        /// Gets or sets the selected C8 gripper resource
        /// </summary>
        public VirtualResource SelectedC8GripperResource
        {
            get
            {
                var identifier = robotDescriptorContext.GetCustomGripperResourceIdentifier<C8Robot>();
                // C8 stores a custom gripper rather than a custom head, and uses the gripper
                // identifier accessors of the context.
                return CadResources.FirstOrDefault(r => r.Identifier == identifier);
            }

            set
            {
                // Writes while C8 is not active are dropped, and null is stored as an empty
                // identifier.
                if (IsC8Selected)
                {
                    robotDescriptorContext.SetCustomGripperResourceIdentifier<C8Robot>(
                        value?.Identifier ?? string.Empty);
                    OnPropertyChanged("SelectedC8GripperResource");
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the resources to be used as CAD models
        /// </summary>
        public ExtendedObservableCollection<VirtualResource> CadResources { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRobotConfigurationViewModel" /> class.
        /// </summary>
        /// <param name="languageService">The language service</param>
        /// <param name="logService">The logging service</param>
        /// <param name="kinematicService">The kinematic service</param>
        /// <param name="robotDescriptorContext">The robot descriptor context</param>
        /// <param name="connectionManager">The connection manager</param>
        /// <param name="virtualDisplayManager">The virtual display manager</param>
        public DefaultRobotConfigurationViewModel(
            ILanguageService languageService,
            ILogService logService,
            IKinematicService kinematicService,
            IRobotDescriptorContext robotDescriptorContext,
            ConnectionManager connectionManager,
            VirtualDisplayManager virtualDisplayManager)
            : base(languageService, logService)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.connectionManager = connectionManager;
            this.virtualDisplayManager = virtualDisplayManager;

            // Names are translated once here and compared by string equality from then on. The
            // same strings must fill AvailableRobotModels, or no IsXSelected flag can become true.
            RobotName_Unknown = Translate("CALVOBEX_DefaultRobotConfigurationHelper_UnknownRobot");
            RobotName_PF400 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_PF400");
            RobotName_PF3400 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_PF3400");
            RobotName_C10 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C10");
            RobotName_C8 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C8");
            RobotName_C5 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C5");
            RobotName_C3 = Translate("CALVOBEX_DefaultRobotConfigurationHelper_C3");

            #region Available Robots
            // The order here is display order only. Nothing indexes into this list.
            AvailableRobotModels = new ExtendedObservableCollection<string>
            {
                RobotName_Unknown,
                RobotName_PF400,
                RobotName_PF3400,
                RobotName_C3,
                RobotName_C5,
                RobotName_C8,
                RobotName_C10
            };
            #endregion

            #region CAD Resources
            // The collection must exist before InitializeCadResources, which diffs against its
            // current contents. Here it starts empty, so every available resource is added.
            CadResources = new ExtendedObservableCollection<VirtualResource>();
            InitializeCadResources();
            #endregion

            // The model is chosen before the option initializers because each
            // InitializeXSelections checks IsXSelected. This decides whether values come from the
            // active descriptor or from fixed defaults.
            SetInitialRobotSelection();

            #region Robot Options
            // Each initializer assigns its Selected values through the setters. The head setters
            // may recompute DefaultTool for the active model at this point.
            InitializePF400Options();
            InitializePF3400Options();
            InitializeC3Options();
            InitializeC5Options();
            InitializeC10Options();
            InitializeC8Options();
            #endregion

            // Runs after the option initializers so that the tool stored in the context replaces
            // any tool computed from the kinematic model during initialization.
            InitializeTool();
            // Created last, so the SelectedRobotModel setter sees a null command during
            // construction.
            InitializeCommands();

            // These subscriptions keep this instance reachable from the context until Dispose
            // removes them.
            this.robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_DescriptorChanged;
            this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
        }

        /// <summary>
        /// Initializes the CAD resources
        /// </summary>
        private void InitializeCadResources()
        {
            // Find resources to add or remove
            var availableResources = virtualDisplayManager.AvailableResources;
            // A snapshot is taken so the collection can be modified in the loops below while the
            // original contents are still compared.
            var displayedResources = CadResources.ToArray();

            // Contains uses the resources' equality, so a resource is only treated as new when no
            // equal instance is already displayed. Duplicates in the available list are each
            // added.
            var missingResources = availableResources.Where(r => !displayedResources.Contains(r)).ToArray();
            var extraResources = displayedResources.Where(r => !availableResources.Contains(r)).ToArray();

            // Handle resource changes
            foreach (var resource in missingResources)
            {
                CadResources.Add(resource);
            }

            foreach (var resource in extraResources)
            {
                CadResources.Remove(resource);
            }

            // The property itself is re-announced only when something changed, in addition to the
            // collection's own change events.
            if (missingResources.Any() || extraResources.Any())
            {
                OnPropertyChanged("CadResources");
            }
        }

        /// <summary>
        /// Sets the initial robot selection from the active descriptor
        /// </summary>
        private void SetInitialRobotSelection()
        {
            // Update combo selected details
            var descriptor = robotDescriptorContext.RobotDescriptor;

            // With no descriptor, or one that matches no known type, the dialog shows the unknown
            // robot. The update command is then disabled.
            var activeRobot = RobotName_Unknown;
            if (descriptor != null)
            {
                // The checks are not exclusive. If a descriptor satisfied several of them, the
                // last matching check would decide, with C3 taking precedence over all.
                if (descriptor.IsPf3400Robot())
                {
                    activeRobot = RobotName_PF3400;
                }

                if (descriptor.IsC10Robot())
                {
                    activeRobot = RobotName_C10;
                }

                if (descriptor.IsC8Robot())
                {
                    activeRobot = RobotName_C8;
                }

                if (descriptor.IsC5Robot())
                {
                    activeRobot = RobotName_C5;
                }

                if (descriptor.IsPf400Robot())
                {
                    activeRobot = RobotName_PF400;
                }

                if (descriptor.IsC3Robot())
                {
                    activeRobot = RobotName_C3;
                }
            }

            // Going through the setter recomputes the tool and raises the IsXSelected
            // notifications when the model changes.
            SelectedRobotModel = activeRobot;
        }

        /// <summary>
        /// Initializes the PF400 robot options
        /// </summary>
        private void InitializePF400Options()
        {
            // PF400 options
            PF400Sizes = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF400Size.Standard),
                TranslateEnumeration(PF400Size.Narrow)
            };

            PF400TransverseLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF400TransverseLength.None),
                TranslateEnumeration(PF400TransverseLength.Fifteen),
                TranslateEnumeration(PF400TransverseLength.ThirtySix),
                TranslateEnumeration(PF400TransverseLength.SixtyTwo)
            };

            PF400TransverseMounts = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF400TransverseMount.FloorMount),
                TranslateEnumeration(PF400TransverseMount.CeilingMount)
            };

            PF400ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF400ZColumnLength.NineteenPointFive),
                TranslateEnumeration(PF400ZColumnLength.ThirtyFour),
                TranslateEnumeration(PF400ZColumnLength.FortyEight)
            };

            PF400Heads = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF400Head.CR),
                TranslateEnumeration(PF400Head.MH3),
                TranslateEnumeration(PF400Head.HammerHead)
            };

            // The option lists must exist before this call so the chosen values are members of the
            // lists the combo boxes bind to.
            InitializePF400Selections();
        }

        /// <summary>
        /// Initializes the PF400 robot selection
        /// </summary>
        private void InitializePF400Selections()
        {
            if (IsPF400Selected)
            {
                // Reads the options back from the active descriptor. This is reached only when
                // PF400 is selected, because the descriptor must be of that type.
                SolverPRRR.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var pf400ZColumnLength,
                    out var pf400Size,
                    out var transverseLength,
                    out var transverseMount,
                    out var pf400Head);

                // The translated strings must match entries of the option lists above, or the
                // combo boxes show no selection.
                SelectedPF400ZColumnLength = TranslateEnumeration(pf400ZColumnLength);
                SelectedPF400Size = TranslateEnumeration(pf400Size);
                SelectedPF400TransverseLength = TranslateEnumeration(transverseLength);
                SelectedPF400TransverseMount = TranslateEnumeration(transverseMount);
                // The head is assigned last. Its setter may build a descriptor and recompute the
                // tool, and by then the other PF400 fields are already set.
                SelectedPF400Head = TranslateEnumeration(pf400Head);
            }
            else
            {
                // These are the fixed defaults shown when PF400 is not the active robot, so
                // switching to it starts from a complete configuration.
                SelectedPF400ZColumnLength = TranslateEnumeration(PF400ZColumnLength.NineteenPointFive);
                SelectedPF400Size = TranslateEnumeration(PF400Size.Standard);
                SelectedPF400TransverseLength = TranslateEnumeration(PF400TransverseLength.None);
                SelectedPF400TransverseMount = TranslateEnumeration(PF400TransverseMount.FloorMount);
                SelectedPF400Head = TranslateEnumeration(PF400Head.HammerHead);
            }
        }

        /// <summary>
        /// Initializes the PF3400 robot options
        /// </summary>
        private void InitializePF3400Options()
        {
            // PF3400 options
            PF3400TransverseLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF3400TransverseLength.None),
                TranslateEnumeration(PF3400TransverseLength.ThirtyNine_AsCoaxial),
                TranslateEnumeration(PF3400TransverseLength.SixtySeven_AsCoaxial),
                TranslateEnumeration(PF3400TransverseLength.NinetyFive_AsCoaxial)
            };

            PF3400TransverseMounts = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF3400TransverseMount.FloorMount),
                TranslateEnumeration(PF3400TransverseMount.CeilingMount)
            };

            PF3400ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF3400ZColumnLength.FourteenPointSevenFive_AsCoaxial),
                TranslateEnumeration(PF3400ZColumnLength.TwentyTwo_AsCoaxial),
                TranslateEnumeration(PF3400ZColumnLength.FortyFive_AsCoaxial)
            };

            PF3400Heads = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(PF3400Head.LowProfileBlend),
                TranslateEnumeration(PF3400Head.LowProfileIntegrated),
                TranslateEnumeration(PF3400Head.HeavyDutyPotted),
                TranslateEnumeration(PF3400Head.Blank),
                TranslateEnumeration(PF3400Head.BlankPotted)
            };

            InitializePF3400Selections();
        }

        /// <summary>
        /// Initializes the PF3400 robot selection
        /// </summary>
        private void InitializePF3400Selections()
        {
            if (IsPF3400Selected)
            {
                // This overload takes four outputs. The compiler picks it by the out parameter
                // types, which identify the PF3400 variant.
                SolverPRRR.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var pf3400ZColumnLength,
                    out var transverseLength,
                    out var transverseMount,
                    out var pf3400Head);

                SelectedPF3400ZColumnLength = TranslateEnumeration(pf3400ZColumnLength);
                SelectedPF3400TransverseLength = TranslateEnumeration(transverseLength);
                SelectedPF3400TransverseMount = TranslateEnumeration(transverseMount);
                // The head is assigned last so that any tool recompute sees the other PF3400
                // fields already set.
                SelectedPF3400Head = TranslateEnumeration(pf3400Head);
            }
            else
            {
                // These are the fixed defaults used when PF3400 is not active.
                SelectedPF3400ZColumnLength = TranslateEnumeration(PF3400ZColumnLength.FourteenPointSevenFive_AsCoaxial);
                SelectedPF3400TransverseLength = TranslateEnumeration(PF3400TransverseLength.None);
                SelectedPF3400TransverseMount = TranslateEnumeration(PF3400TransverseMount.FloorMount);
                SelectedPF3400Head = TranslateEnumeration(PF3400Head.HeavyDutyPotted);
            }
        }

        /// <summary>
        /// Initializes the C3 robot options
        /// </summary>
        private void InitializeC3Options()
        {
            // C3 options
            C3Sizes = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C3Size.Standard),
                TranslateEnumeration(C3Size.Narrow),
            };

            C3ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C3ZColumnLength.FourInches),
                TranslateEnumeration(C3ZColumnLength.SixPointFiveInches),
                TranslateEnumeration(C3ZColumnLength.NineInches)
            };

            C3Heads = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C3Head.LowProfileBlend),
                TranslateEnumeration(C3Head.LowProfileIntegrated),
                TranslateEnumeration(C3Head.MediumDutyPotted),
                TranslateEnumeration(C3Head.Blank),
                TranslateEnumeration(C3Head.BlankPotted)
            };

            InitializeC3Selections();
        }

        /// <summary>
        /// Initializes the C3 robot selection
        /// </summary>
        private void InitializeC3Selections()
        {
            if (IsC3Selected)
            {
                // This three-output overload selects the C3 variant from the out parameter types.
                SolverPRRR.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var c3ZColumnLength,
                    out var c3Size,
                    out var c3Head);

                SelectedC3ZColumnLength = TranslateEnumeration(c3ZColumnLength);
                SelectedC3Size = TranslateEnumeration(c3Size);
                // The head is assigned last so that any tool recompute sees size and column
                // already set.
                SelectedC3Head = TranslateEnumeration(c3Head);
            }
            else
            {
                // These are the fixed defaults used when C3 is not active.
                SelectedC3ZColumnLength = TranslateEnumeration(C3ZColumnLength.FourInches);
                SelectedC3Size = TranslateEnumeration(C3Size.Standard);
                SelectedC3Head = TranslateEnumeration(C3Head.MediumDutyPotted);
            }
        }

        /// <summary>
        /// Initializes the C5 robot options
        /// </summary>
        private void InitializeC5Options()
        {
            // C5 options
            C5ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C5ZColumnLength.NineInches),
                TranslateEnumeration(C5ZColumnLength.TwelveInches),
                TranslateEnumeration(C5ZColumnLength.SixteenInches)
            };

            C5Heads = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C5Head.LowProfileBlend),
                TranslateEnumeration(C5Head.LowProfileIntegrated),
                TranslateEnumeration(C5Head.PayLoadProtected),
                TranslateEnumeration(C5Head.Blank),
                TranslateEnumeration(C5Head.BlankPotted)
            };

            InitializeC5Selections();
        }

        /// <summary>
        /// Initializes the C5 robot selection
        /// </summary>
        private void InitializeC5Selections()
        {
            if (IsC5Selected)
            {
                // C5 details come from the RPRR solver rather than PRRR.
                SolverRPRR.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var c5ZColumnLength,
                    out var c5Head);

                SelectedC5ZColumnLength = TranslateEnumeration(c5ZColumnLength);
                // The head is assigned last so that any tool recompute sees the column already
                // set.
                SelectedC5Head = TranslateEnumeration(c5Head);
            }
            else
            {
                // These are the fixed defaults used when C5 is not active.
                SelectedC5ZColumnLength = TranslateEnumeration(C5ZColumnLength.NineInches);
                SelectedC5Head = TranslateEnumeration(C5Head.PayLoadProtected);
            }
        }

        /// <summary>
        /// Initializes the C10 robot options
        /// </summary>
        private void InitializeC10Options()
        {
            // Z column length options
            C10ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(CSeriesZColumnLength.NineteenPointFive),
                TranslateEnumeration(CSeriesZColumnLength.ThirtyFour),
                TranslateEnumeration(CSeriesZColumnLength.FortyEight)
            };

            // Head options
            C10Heads = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C10Head.HammerHead),
                TranslateEnumeration(C10Head.PicoFlex),
                TranslateEnumeration(C10Head.External),
                TranslateEnumeration(C10Head.Blank),
                TranslateEnumeration(C10Head.BlankPotted)
            };

            // Outer link options
            C10OuterLinks = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(C10OuterLink.C3),
                TranslateEnumeration(C10OuterLink.DualPayload)
            };

            InitializeC10Selections();
        }

        /// <summary>
        /// Initializes the C10 robot selection
        /// </summary>
        private void InitializeC10Selections()
        {
            if (IsC10Selected)
            {
                // The three-output RPRR overload selects the C10 variant from the out parameter
                // types.
                SolverRPRR.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var c10ZColumnLength,
                    out var c10Head,
                    out var c10OuterLink);

                SelectedC10ZColumnLength = TranslateEnumeration(c10ZColumnLength);
                // The head is assigned before the outer link. A tool recompute triggered here uses
                // whatever outer link was set before, which is null on the first run.
                SelectedC10Head = TranslateEnumeration(c10Head);
                SelectedC10OuterLink = TranslateEnumeration(c10OuterLink);
            }
            else
            {
                // These are the fixed defaults used when C10 is not active.
                SelectedC10ZColumnLength = TranslateEnumeration(CSeriesZColumnLength.NineteenPointFive);
                SelectedC10Head = TranslateEnumeration(C10Head.External);
                SelectedC10OuterLink = TranslateEnumeration(C10OuterLink.C3);
            }
        }

        /// <summary>
        /// Initializes the C8 robot options
        /// </summary>
        private void InitializeC8Options()
        {
            // Z column length options
            C8ZColumnLengths = new ExtendedObservableCollection<string>
            {
                TranslateEnumeration(CSeriesZColumnLength.NineteenPointFive),
                TranslateEnumeration(CSeriesZColumnLength.ThirtyFour),
                TranslateEnumeration(CSeriesZColumnLength.FortyEight)
            };

            InitializeC8Selections();
        }

        /// <summary>
        /// Initializes the C8 robot selection
        /// </summary>
        private void InitializeC8Selections()
        {
            if (IsC8Selected)
            {
                // C8 reads only the column length. Its gripper is held separately in the context.
                SolverRP4R.GetDescriptorDetails(
                    robotDescriptorContext.RobotDescriptor,
                    out var c8ZColumnLength);

                SelectedC8ZColumnLength = TranslateEnumeration(c8ZColumnLength);
            }
            else
            {
                // This default is used when C8 is not active.
                SelectedC8ZColumnLength = TranslateEnumeration(CSeriesZColumnLength.NineteenPointFive);
            }
        }

        /// <summary>
        /// Initializes the commands
        /// </summary>
        private void InitializeCommands()
        {
            CloseCommand = new DelegateCommand(() => { OnClose?.Invoke(); });

            // Updating is only allowed for a known robot, because BuildDescriptor returns null for
            // the unknown model.
            UpdateDefaultRobotCommand = new DelegateCommand(OnUpdateDefaultRobot, () => !IsUnknownSelected);
        }

        /// <summary>
        /// Initializes the tool transform
        /// </summary>
        private void InitializeTool()
        {
            // A new GplTransform is built from the context value rather than storing the context's
            // instance. Edits in the dialog therefore do not reach the context until the update
            // command runs.
            DefaultTool = new GplTransform(robotDescriptorContext.ToolTransformation);
        }

        /// <summary>
        /// Updates the tool based upon the selected robot descriptor
        /// </summary>
        private void UpdateToolFromKinematicModel()
        {
            // A descriptor is built from the current selection without committing it, only to ask
            // the kinematic service for that robot's tool.
            var descriptor = BuildDescriptor();
            // Null when the unknown robot is selected. DefaultTool then keeps its previous value.
            if (descriptor == null)
            {
                return;
            }

            // Unsupported descriptors leave the current tool in place instead of replacing it.
            if (!kinematicService.IsSupported(descriptor))
            {
                return;
            }

            DefaultTool = kinematicService.GetDefaultTool(descriptor);
        }

        /// <summary>
        /// Called when the selectioon should be reset
        /// </summary>
        private void RefreshSelection()
        {
            // The tool is reloaded before the model. If the model changes below, the
            // SelectedRobotModel setter replaces this tool with the kinematic default for the new
            // model.
            InitializeTool();

            // The model must be resolved first, because the checks below only reload the options
            // of the model that is now active.
            SetInitialRobotSelection();

            // Restore default values
            if (IsPF400Selected)
            {
                // Only the active model's options are re-read from the descriptor. The others keep
                // their current values instead of being reset to defaults.
                InitializePF400Selections();
            }

            if (IsPF3400Selected)
            {
                InitializePF3400Selections();
            }

            if (IsC3Selected)
            {
                InitializeC3Selections();
            }

            if (IsC5Selected)
            {
                InitializeC5Selections();
            }

            if (IsC10Selected)
            {
                InitializeC10Selections();
            }

            if (IsC8Selected)
            {
                InitializeC8Selections();
            }
        }

        /// <summary>
        /// Handles the descriptor context's change event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            // Deferred through BeginInvoke rather than run on the thread that raised the event,
            // since the refresh updates bound properties and collections.
            BeginInvoke(RefreshSelection);
        }

        /// <summary>
        /// Handles the robot descriptor change event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void RobotDescriptorContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a changed tool transformation is handled here. Descriptor changes arrive
            // through DescriptorChanged.
            if (e.PropertyName == nameof(IRobotDescriptorContext.ToolTransformation))
            {
                // Reloads only the tool and leaves the robot selections as they are.
                BeginInvoke(InitializeTool);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing is required because the context holds references to these handlers.
            // Otherwise the dialog model would keep receiving and handling events after it is
            // closed.
            robotDescriptorContext.DescriptorChanged -= RobotDescriptorContext_DescriptorChanged;
            robotDescriptorContext.PropertyChanged -= RobotDescriptorContext_PropertyChanged;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a descriptor from the active selection
        /// </summary>
        /// <returns>The built descriptor</returns>
        private RobotDescriptor BuildDescriptor()
        {
            // Stays null for the unknown robot, because none of the branches below apply.
            RobotDescriptor descriptor = null;
            if (IsPF400Selected)
            {
                // The translated strings are mapped back to enum values. Each field must hold a
                // string produced by TranslateEnumeration for the same enum type.
                var selectedZColumn = TranslateFromEnumeration<PF400ZColumnLength>(selectedPF400ZColumnLength);
                var selectedRobotSize = TranslateFromEnumeration<PF400Size>(selectedPf400Size);
                var selectedTransverseLength = TranslateFromEnumeration<PF400TransverseLength>(selectedPF400TransverseLength);
                var selectedTransverseMount = TranslateFromEnumeration<PF400TransverseMount>(selectedPF400TransverseMount);
                var selectedActivePneumaticHead = TranslateFromEnumeration<PF400Head>(selectedPF400Head);

                // The overload is selected by the argument types, which distinguishes the PF400,
                // PF3400 and C3 variants of the PRRR solver.
                descriptor = SolverPRRR.CreateRobotDescriptor(
                    selectedZColumn,
                    selectedRobotSize,
                    selectedTransverseLength,
                    selectedTransverseMount,
                    selectedActivePneumaticHead);
            }

            if (IsPF3400Selected)
            {
                var selectedZColumn = TranslateFromEnumeration<PF3400ZColumnLength>(selectedPF3400ZColumnLength);
                var selectedTransverseLength = TranslateFromEnumeration<PF3400TransverseLength>(selectedPF3400TransverseLength);
                var selectedTransverseMount = TranslateFromEnumeration<PF3400TransverseMount>(selectedPF3400TransverseMount);
                var selectedActivePneumaticHead = TranslateFromEnumeration<PF3400Head>(selectedPF3400Head);

                descriptor = SolverPRRR.CreateRobotDescriptor(
                    selectedZColumn,
                    selectedTransverseLength,
                    selectedTransverseMount,
                    selectedActivePneumaticHead);
            }

            if (IsC3Selected)
            {
                var selectedZColumn = TranslateFromEnumeration<C3ZColumnLength>(selectedC3ZColumnLength);
                var selectedSize = TranslateFromEnumeration<C3Size>(selectedC3Size);
                var selectedHead = TranslateFromEnumeration<C3Head>(selectedC3Head);

                descriptor = SolverPRRR.CreateRobotDescriptor(
                    selectedZColumn,
                    selectedSize,
                    selectedHead);
            }

            if (IsC5Selected)
            {
                var selectedZColumn = TranslateFromEnumeration<C5ZColumnLength>(selectedC5ZColumnLength);
                var selectedHead = TranslateFromEnumeration<C5Head>(selectedC5Head);

                descriptor = SolverRPRR.CreateRobotDescriptor(
                    selectedZColumn,
                    selectedHead);
            }

            if (IsC10Selected)
            {
                // C10 and C8 share the CSeries column enum, so their column lists use the same
                // values.
                var selectedZColumn = TranslateFromEnumeration<CSeriesZColumnLength>(selectedC10ZColumnLength);
                var selectedHead = TranslateFromEnumeration<C10Head>(selectedC10Head);
                var selectedOuterLink = TranslateFromEnumeration<C10OuterLink>(selectedC10OuterLink);

                descriptor = SolverRPRR.CreateRobotDescriptor(
                    selectedZColumn,
                    selectedHead,
                    selectedOuterLink);
            }

            if (IsC8Selected)
            {
                var selectedZColumn = TranslateFromEnumeration<CSeriesZColumnLength>(selectedC8ZColumnLength);

                descriptor = SolverRP4R.CreateRobotDescriptor(selectedZColumn);
            }

            // Only one IsXSelected flag can be true, since each compares one model name, so at
            // most one branch assigns the descriptor.
            return descriptor;
        }

        /// <summary>
        /// Called to update the default robot
        /// </summary>
        private void OnUpdateDefaultRobot()
        {
            // Null for the unknown robot. In that case nothing in the context is changed, neither
            // tool nor descriptor.
            var descriptor = BuildDescriptor();
            if (descriptor == null)
            {
                return;
            }

            // Update transform
            robotDescriptorContext.ToolTransformation = DefaultTool;

            // Update robot descriptor
            robotDescriptorContext.RobotDescriptor = descriptor;
        }
    }
}
