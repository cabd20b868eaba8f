using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Project
{
    /// <summary>
    /// One statement resource as the resource manager shows it: whether the project's
    /// Resource.gpl declares it (and at which version) and whether the user wants it.
    /// </summary>
    public class ManagedResourceItem : NotifierBase
    {
        private bool isIncluded;
        private bool isUpgradeSelected;

        public Guid Identifier { get; private set; }
        public string Name { get; private set; }
        /// <summary>Version declared in the project; 0 when the project does not have it.</summary>
        public int InstalledVersion { get; private set; }
        /// <summary>Version the statement registry holds; 0 when the registry does not know it.</summary>
        public int AvailableVersion { get; private set; }
        public bool IsInstalled => InstalledVersion > 0;
        public bool CanUpgrade => IsInstalled && AvailableVersion > InstalledVersion;

        public bool IsIncluded { get => isIncluded; set => UpdateValue(value, ref isIncluded); }
        public bool IsUpgradeSelected { get => isUpgradeSelected; set => UpdateValue(value, ref isUpgradeSelected); }

        public ManagedResourceItem(Guid identifier, string name, int installedVersion, int availableVersion)
        {
            Identifier = identifier;
            Name = name;
            InstalledVersion = installedVersion;
            AvailableVersion = availableVersion;
            isIncluded = IsInstalled;
        }
    }

    /// <summary>
    /// Lists the registry's statement resources against those the project's Resource.gpl
    /// declares. Accepting adds, removes and upgrades the chosen ones through
    /// GenerateResourcesCommand, then reports true once the file has been written.
    /// </summary>
    public class ManageResourcesViewModel : ViewModelBase
    {
        private readonly GplProject project;
        private readonly GenerateResourcesCommand generateResourcesCommand;

        /// <summary>Called with true once the changes are written, false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ManagedResourceItem[] Resources { get; private set; }

        public ManageResourcesViewModel(ILanguageService languageService, ILogService logService, IProjectCompilationHelper projectCompilationHelper,
            IModuleResourceFileHelper moduleResourceFileHelper, IStatementRegistry statementRegistry, IGplFormatter gplFormatter, ProjectManager projectManager,
            GplProgramFileManager gplProgramFileManager, GplProject project)
            : base(languageService, logService)
        {
            this.project = project;

            generateResourcesCommand = new GenerateResourcesCommand(logService, projectCompilationHelper, moduleResourceFileHelper, gplFormatter,
                statementRegistry, projectManager, gplProgramFileManager);
            generateResourcesCommand.ErrorDetected += (s, ex) => OnErrorDetected(ex);
            generateResourcesCommand.CanExecuteChanged += (s, e) => BeginInvoke(AcceptCommand.RaiseCanExecuteChanged);

            var resourceFile = project.Files.FirstOrDefault(f => string.Compare(f.Name, "Resource.gpl", true) == 0);
            var installed = resourceFile == null ? new ModuleResourceInfo[0]
                : moduleResourceFileHelper.GetResourceDetails(gplProgramFileManager.GetFileText(project, resourceFile));
            var available = statementRegistry.Resources;

            Resources = available.Select(r => r.Identifier).Concat(installed.Select(i => i.Identifier)).Distinct()
                .Select(id =>
                {
                    var resource = available.FirstOrDefault(r => r.Identifier == id);
                    var info = installed.FirstOrDefault(i => i.Identifier == id);
                    return new ManagedResourceItem(id, resource?.Name ?? info.Name, info?.Version ?? 0, resource?.VersionNumber ?? 0);
                })
                .OrderBy(i => i.Name).ToArray();

            AcceptCommand = new DelegateCommand(OnAccept, () => !generateResourcesCommand.IsRunning);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false), () => !generateResourcesCommand.IsRunning);
        }

        private void OnAccept()
        {
            // A resource the registry does not know can be removed but not added or upgraded.
            var toAdd = Resources.Where(r => r.IsIncluded && !r.IsInstalled && r.AvailableVersion > 0).Select(r => r.Identifier).ToArray();
            var toRemove = Resources.Where(r => !r.IsIncluded && r.IsInstalled).Select(r => r.Identifier).ToArray();
            var toUpgrade = Resources.Where(r => r.IsIncluded && r.CanUpgrade && r.IsUpgradeSelected).Select(r => r.Identifier).ToArray();

            if (toAdd.Length == 0 && toRemove.Length == 0 && toUpgrade.Length == 0)
            {
                SelectionMode?.Invoke(true);
                return;
            }

            var arguments = new GenerateResourcesArguments(project, toAdd, toRemove, toUpgrade)
            {
                AfterGeneration = () => BeginInvoke(() => SelectionMode?.Invoke(true))
            };
            generateResourcesCommand.Execute(arguments);
        }
    }
}
