using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Selection
{
    /// <summary>
    /// Lists what a reference argument can point at, by its link type: project variables,
    /// locations, frames, pallets and profiles from the GPO files, public subroutines, or the
    /// vision server's project, tools, processes and templates. Accepting assigns the chosen
    /// reference to the argument.
    /// </summary>
    public class SelectReferenceViewModel : ViewModelBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProject project;
        private readonly InputArgumentInstanceItemCore argumentInstance;
        private ILinkableType selectedReference;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ObservableCollection<ILinkableType> AvailableReferences { get; private set; }

        public ILinkableType SelectedReference
        {
            get => selectedReference;
            set
            {
                if (UpdateValue(value, ref selectedReference))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public SelectReferenceViewModel(ILanguageService languageService, ILogService logService, IProjectCompilationHelper projectCompilationHelper,
            IVisionEngineClientService visionEngineClientService, IGDSPromptService calvoBexPromptService, ControllerHelper controllerHelper,
            IRobotDescriptorContext robotDescriptorContext, ISelectedRobotService selectedRobotService, GpoDataManager gpoDataManager,
            GplProject project, StatementInstance statementInstance, InputArgumentInstanceItemCore argumentInstance)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.visionEngineClientService = visionEngineClientService;
            this.gpoDataManager = gpoDataManager;
            this.project = project;
            this.argumentInstance = argumentInstance;

            Type type = argumentInstance.DataType;
            // Each distinct name gets a new link instance of the argument's own data type. That
            // type needs a public (ILanguageService, ILogService) constructor. All candidate
            // lists, vision ones included, are read once here and not refreshed.
            AvailableReferences = new ObservableCollection<ILinkableType>(GetReferenceNames(type).Distinct().Select(n => CreateLink(type, n)));
            string current = argumentInstance.ReferenceValue?.Name;
            // The current reference is matched by name. If none is set or the name is no longer
            // offered, nothing is selected and accept stays disabled.
            selectedReference = AvailableReferences.FirstOrDefault(r => r.Name == current);

            AcceptCommand = new DelegateCommand(OnAccept, () => SelectedReference != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private void OnAccept()
        {
            // The chosen link is written into the argument only on accept; cancel leaves the
            // argument as it was.
            argumentInstance.ReferenceValue = SelectedReference;
            SelectionMode?.Invoke(true);
        }

        private ILinkableType CreateLink(Type type, string name)
        {
            var link = (ILinkableType)Activator.CreateInstance(type, languageService, logService);
            link.Name = name;
            return link;
        }

        /// <summary>
        /// The candidate names for a link type; the first matching branch wins, as subclasses
        /// count as their base link type.
        /// </summary>
        private IEnumerable<string> GetReferenceNames(Type type)
        {
            // True when type is T or derives from T, which is why the order of the checks below
            // matters.
            bool Is<T>() => typeof(T).IsAssignableFrom(type);

            // The vision lists are empty while the vision engine is not connected. The project is
            // offered only when its name is non-empty.
            if (Is<VisionProjectLink>())
                return visionEngineClientService.IsConnected && !string.IsNullOrEmpty(visionEngineClientService.ActiveProjectName)
                    ? new[] { visionEngineClientService.ActiveProjectName } : new string[0];
            if (Is<VisionToolLink>())
                return visionEngineClientService.IsConnected ? visionEngineClientService.VisionToolInstances.Select(t => t.InstanceName) : new string[0];
            if (Is<VisionProcessLink>())
                return visionEngineClientService.IsConnected ? visionEngineClientService.VisionProcesses.Select(p => p.ProcessName) : new string[0];
            if (Is<VisionTemplateLink>())
                return visionEngineClientService.IsConnected ? visionEngineClientService.ObjectFinderTemplates.Select(t => t.Name) : new string[0];
            // A null result from the compilation helper becomes an empty list.
            if (Is<GplMethodLink>())
                return projectCompilationHelper.FindPublicSubroutines(project) ?? new string[0];
            if (Is<GplStringVariableLink>())
                return GetData<StringVariableData>(d => !d.IsArray);
            if (Is<GplStringVariableArrayLink>())
                return GetData<StringVariableData>(d => d.IsArray);
            // String variables are excluded here because they have their own link types.
            if (Is<GplNumericVariableLink>())
                return GetData<VariableData>(d => !d.IsArray && !(d is StringVariableData));
            if (Is<GplNumericVariableArrayLink>())
                return GetData<VariableData>(d => d.IsArray && !(d is StringVariableData));
            if (Is<GplProfileLink>())
                return GetData<ProfileData>(d => !d.IsArray);
            if (Is<GplLocationLink>())
                return GetData<LocationData>(d => !d.IsArray);
            // Paths and location arrays are both offered the project's location arrays.
            if (Is<GplPathLink>() || Is<GplLocationArrayLink>())
                return GetData<LocationData>(d => d.IsArray);
            // Pallets and reference frames share FrameData and are told apart only by FrameType.
            if (Is<GplPalletLink>())
                return GetData<FrameData>(d => !d.IsArray && d.FrameType == FrameType.PalletFrame);
            if (Is<GplPalletArrayLink>())
                return GetData<FrameData>(d => d.IsArray && d.FrameType == FrameType.PalletFrame);
            if (Is<GplFrameLink>())
                return GetData<FrameData>(d => !d.IsArray && d.FrameType == FrameType.RefFrame);
            // Link types not matched above get no candidates, so accept can never be enabled for
            // them.
            return new string[0];
        }

        /// <summary>Names of the project's GPO data of type T that pass the filter.</summary>
        private IEnumerable<string> GetData<T>(Func<T, bool> filter) where T : GplProjectData
        {
            // Only object files are searched. The query is lazy and runs when the constructor
            // builds AvailableReferences.
            return project.ProjectFiles.Where(f => f.Kind == GplFileType.Object)
                .SelectMany(f => SelectProjectObjectViewModel.GetProjectData(gpoDataManager, project, f))
                .OfType<T>().Where(filter).Select(d => d.Name);
        }
    }
}
