/*
 * Builds the commands that this view model exposes as public properties: license and custom
 * statement prompts, about and help, layouts, file manager navigation and backup, find and
 * replace, visual resource editing and sample application generation. The constructor stores its
 * services and managers and then calls InitializeCommands, which creates each command from those
 * dependencies and routes every command's ErrorDetected event to the inherited OnErrorDetected.
 * Many commands get lambdas over the shared GeneralContext rather than values, so they read the
 * current license flag, selection, find results or layout factory each time the lambda runs.
 * UpdateCommandStates calls RaiseCanExecuteChanged on most of the commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Applications;
using Ralvenia.Wpf.Common.Resources.Services.About;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.General.ViewModels.Commands;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VisualResources;

namespace Ralvenia.Wpf.Common.General.ViewModels
{
    public class GeneralCommands : ViewModelBase
    {
        /// <summary>
        /// These two are also passed to the base constructor; the fields keep them here because
        /// InitializeCommands hands them to several commands.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;

        private readonly IGeneralPromptService generalPromptService;
        private readonly IAboutService aboutService;
        private readonly IHelpService helpService;
        private readonly ILayoutManager layoutManager;
        /// <summary>
        /// Passed to the file manager and find/replace commands, which all share this single
        /// instance.
        /// </summary>
        private readonly IWorkingSource workSource;
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly IApplicationSampleBuilder applicationSampleBuilder;

        /// <summary>
        /// Concrete managers rather than interfaces; projectManager is also read lazily by
        /// FindResultGotoCommand through a lambda.
        /// </summary>
        private readonly FileManager fileManager;
        private readonly ProjectManager projectManager;
        private readonly VisualResourceManager visualResourceManager;
        /// <summary>
        /// Shared state that the lambdas built in InitializeCommands read on each call, so
        /// replacing its members later is seen by the commands without rebuilding them.
        /// </summary>
        private readonly GeneralContext generalContext;

        /// <summary>
        /// Each command property is assigned once in InitializeCommands, and the private setters
        /// mean only this class can replace it.
        /// </summary>
        public CommandBase ShowCustomStatementsCommand { get; private set; }

        public CommandBase ShowLicenseActivationCommand { get; private set; }
        public CommandBase ShowLicenseTransferCommand { get; private set; }

        public CommandBase OpenAboutDisplayCommand { get; private set; }
        public CommandBase OpenHelpFileCommand { get; private set; }

        /// <summary>
        /// These four are typed with their concrete classes, unlike most of the commands here,
        /// which are exposed as CommandBase.
        /// </summary>
        public SaveLayoutCommand SaveLayoutCommand { get; private set; }
        public LoadLayoutCommand LoadLayoutCommand { get; private set; }
        public DeleteLayoutCommand DeleteLayoutCommand { get; private set; }
        public SelectLayoutCommand SelectLayoutCommand { get; private set; }

        public CommandBase NavigateToSelectedFolderCommand { get; private set; }
        public CommandBase NavigateToFolderParentCommand { get; private set; }
        public CommandBase FileManagerViewSelectedCommand { get; private set; }
        public CommandBase RefreshCurrentFolderCommand { get; private set; }

        public CommandBase FileManagerBackupFileSystemCommand { get; private set; }
        public CommandBase FileManagerRestoreFileSystemCommand { get; private set; }

        public CommandBase ShowDefaultRobotConfigurationCommand { get; private set; }

        public CommandBase SaveApplicationCommand { get; private set; }

        /// <summary>
        /// All four hold FindReplaceCommand instances built with the same dependencies and
        /// callbacks; only two boolean arguments differ.
        /// </summary>
        public BackgroundCommandBase FindCommand { get; private set; }
        public BackgroundCommandBase FindAllCommand { get; private set; }
        public BackgroundCommandBase ReplaceCommand { get; private set; }
        public BackgroundCommandBase ReplaceAllCommand { get; private set; }

        public CommandBase FindResultGotoCommand { get; private set; }

        public CommandBase ImportCadFileCommand { get; private set; }
        public CommandBase DeleteVisualResourceCommand { get; private set; }
        public CommandBase EditVisualResourceCommand { get; private set; }

        /// <summary>
        /// Three instances of one class that differ only in the ApplicationSampleType they are
        /// built with.
        /// </summary>
        public GenerateApplicationSampleCommand GenerateStaticPickAndPlaceApplicationSampleCommand { get; private set; }
        public GenerateApplicationSampleCommand GenerateDualStereoPickAndPlaceApplicationSampleCommand { get; private set; }
        public GenerateApplicationSampleCommand GenerateObjectFinderPickAndPlaceApplicationSampleCommand { get; private set; }

        /// <summary>
        /// Every dependency is stored before InitializeCommands runs, and that order matters
        /// because the commands are built from these fields.
        /// </summary>
        public GeneralCommands(ILanguageService languageService, ILogService logService, IGeneralPromptService generalPromptService, IAboutService aboutService, IHelpService helpService, ILayoutManager layoutManager, IWorkingSource workSource, IApplicationLicenseService applicationLicenseService, IApplicationSampleBuilder applicationSampleBuilder, FileManager fileManager, ProjectManager projectManager, VisualResourceManager visualResourceManager, GeneralContext generalContext) : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;

            this.generalPromptService = generalPromptService;
            this.aboutService = aboutService;
            this.helpService = helpService;
            this.layoutManager = layoutManager;
            this.workSource = workSource;
            this.applicationLicenseService = applicationLicenseService;
            this.applicationSampleBuilder = applicationSampleBuilder;

            this.fileManager = fileManager;
            this.projectManager = projectManager;
            this.visualResourceManager = visualResourceManager;
            this.generalContext = generalContext;

            // Must stay last: called earlier, the commands would be built with null services and
            // managers.
            InitializeCommands();
        }

        /// <summary>
        /// Creates every command and subscribes to its ErrorDetected event, so that errors raised
        /// by any of the 28 commands go to the single OnErrorDetected of the base class.
        /// </summary>
        private void InitializeCommands()
        {
            ShowCustomStatementsCommand = new ShowCustomStatementsCommand(generalPromptService);
            ShowCustomStatementsCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The lambda reads IsLicensed each time it is invoked, so the command sees the current
            // license state rather than the value at construction.
            ShowLicenseActivationCommand = new ShowLicenseActivationCommand(generalPromptService, () => { return generalContext.IsLicensed; });
            ShowLicenseActivationCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            ShowLicenseTransferCommand = new ShowLicenseTransferCommand(generalPromptService, applicationLicenseService);
            ShowLicenseTransferCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            OpenAboutDisplayCommand = new ShowAboutCommand(aboutService);
            OpenAboutDisplayCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            OpenHelpFileCommand = new OpenHelpCommand(helpService);
            OpenHelpFileCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The null-conditional call means the lambda yields null instead of throwing when
            // GeneralContext has no LayoutFactory set.
            SaveLayoutCommand = new SaveLayoutCommand(generalPromptService, layoutManager, () => { return generalContext.LayoutFactory?.Invoke(); });
            SaveLayoutCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            LoadLayoutCommand = new LoadLayoutCommand(generalPromptService, layoutManager);
            LoadLayoutCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };
            
            DeleteLayoutCommand = new DeleteLayoutCommand(generalPromptService, layoutManager);
            DeleteLayoutCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            SelectLayoutCommand = new SelectLayoutCommand(layoutManager);
            SelectLayoutCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            NavigateToSelectedFolderCommand = new NavigateToSelectedFolderCommand(fileManager, workSource);
            NavigateToSelectedFolderCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            NavigateToFolderParentCommand = new NavigateToFolderParentCommand(fileManager, workSource);
            NavigateToFolderParentCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The callback passes the chosen FileDocumentData on to GeneralContext.OpenFileViewer,
            // so the command itself does not decide how a file is shown.
            FileManagerViewSelectedCommand = new FileManagerViewSelectedCommand(logService, fileManager, workSource, (FileDocumentData f) => { generalContext.OpenFileViewer(f); });
            FileManagerViewSelectedCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            RefreshCurrentFolderCommand = new RefreshCurrentFolderCommand(fileManager, workSource);
            RefreshCurrentFolderCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            FileManagerBackupFileSystemCommand = new FileManagerBackupFileSystemCommand(logService, generalPromptService, fileManager, workSource);
            FileManagerBackupFileSystemCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            FileManagerRestoreFileSystemCommand = new FileManagerRestoreFileSystemCommand(logService, generalPromptService, fileManager, workSource);
            FileManagerRestoreFileSystemCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            ShowDefaultRobotConfigurationCommand = new ShowDefaultRobotConfigurationCommand(generalPromptService);
            ShowDefaultRobotConfigurationCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // SaveCommands is fetched when the lambda runs, so commands that GeneralContext sets
            // up after this constructor are still used.
            SaveApplicationCommand = new SaveApplicationCommand(logService, () => { return generalContext.SaveCommands; });
            SaveApplicationCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // FindReplaceSettings is read once here and passed as a value, whereas providers, the
            // result position and the update, navigate and replace callbacks all go through
            // lambdas that read GeneralContext on each call. FindResults is dereferenced only when
            // the position lambda runs, not at construction. Here the first flag is true and the
            // second false.
            FindCommand = new FindReplaceCommand(languageService, logService, projectManager, generalContext.FindReplaceSettings, true, false, workSource, () => { return generalContext.FindProviders; }, () => { return generalContext.FindResults.Position; }, (FindResultBase[] r) => { generalContext.UpdateFindResults(r); }, (FindResultBase r) => { generalContext.NavigateToFindResult(r); }, (FindResultBase r, String s) => { generalContext.ReplaceFindResult(r, s); });
            FindCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // Same arguments as FindCommand except that the second flag is true; both Find
            // properties pass true as the first flag.
            FindAllCommand = new FindReplaceCommand(languageService, logService, projectManager, generalContext.FindReplaceSettings, true, true, workSource, () => { return generalContext.FindProviders; }, () => { return generalContext.FindResults.Position; }, (FindResultBase[] r) => { generalContext.UpdateFindResults(r); }, (FindResultBase r) => { generalContext.NavigateToFindResult(r); }, (FindResultBase r, String s) => { generalContext.ReplaceFindResult(r, s); });
            FindAllCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // Both Replace properties pass false as the first flag; this one, like FindCommand,
            // passes false as the second.
            ReplaceCommand = new FindReplaceCommand(languageService, logService, projectManager, generalContext.FindReplaceSettings, false, false, workSource, () => { return generalContext.FindProviders; }, () => { return generalContext.FindResults.Position; }, (FindResultBase[] r) => { generalContext.UpdateFindResults(r); }, (FindResultBase r) => { generalContext.NavigateToFindResult(r); }, (FindResultBase r, String s) => { generalContext.ReplaceFindResult(r, s); });
            ReplaceCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The second flag is true here, as for FindAllCommand, so the two All properties share
            // that setting.
            ReplaceAllCommand = new FindReplaceCommand(languageService, logService, projectManager, generalContext.FindReplaceSettings, false, true, workSource, () => { return generalContext.FindProviders; }, () => { return generalContext.FindResults.Position; }, (FindResultBase[] r) => { generalContext.UpdateFindResults(r); }, (FindResultBase r) => { generalContext.NavigateToFindResult(r); }, (FindResultBase r, String s) => { generalContext.ReplaceFindResult(r, s); });
            ReplaceAllCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // Projects and the selected result are both fetched when the lambdas run, and
            // navigation reuses the same GeneralContext.NavigateToFindResult that the find/replace
            // commands use.
            FindResultGotoCommand = new FindResultGotoCommand(() => { return projectManager.Projects; }, () => { return generalContext.FindResults.SelectedResult; }, (FindResultBase r) => { generalContext.NavigateToFindResult(r); });
            FindResultGotoCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            ImportCadFileCommand = new ImportCadFileCommand(generalPromptService, visualResourceManager);
            ImportCadFileCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The selected resource is read through a lambda, so delete and edit act on whatever
            // is selected in GeneralContext at the time they run.
            DeleteVisualResourceCommand = new DeleteVisualResourceCommand(generalPromptService, visualResourceManager, () => { return generalContext.SelectedResource; });
            DeleteVisualResourceCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            EditVisualResourceCommand = new EditVisualResourceCommand(generalPromptService, visualResourceManager, () => { return generalContext.SelectedResource; });
            EditVisualResourceCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            // The property named Static is built with ApplicationSampleType.SimplePickAndPlace;
            // the other two use the type matching their names.
            GenerateStaticPickAndPlaceApplicationSampleCommand = new GenerateApplicationSampleCommand(logService, ApplicationSampleType.SimplePickAndPlace, applicationSampleBuilder);
            GenerateStaticPickAndPlaceApplicationSampleCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            GenerateDualStereoPickAndPlaceApplicationSampleCommand = new GenerateApplicationSampleCommand(logService, ApplicationSampleType.DualStereoPickAndPlace, applicationSampleBuilder);
            GenerateDualStereoPickAndPlaceApplicationSampleCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };

            GenerateObjectFinderPickAndPlaceApplicationSampleCommand = new GenerateApplicationSampleCommand(logService, ApplicationSampleType.ObjectFinderPickAndPlace, applicationSampleBuilder);
            GenerateObjectFinderPickAndPlaceApplicationSampleCommand.ErrorDetected += (object sender, Exception ex) => { OnErrorDetected(ex); };
        }

        /// <summary>
        /// Calls RaiseCanExecuteChanged on 23 of the 28 commands. SaveLayoutCommand,
        /// LoadLayoutCommand, DeleteLayoutCommand, SelectLayoutCommand and FindResultGotoCommand
        /// are not in this list, so this method does not refresh them. Any new command meant to be
        /// refreshed here has to be added by hand.
        /// </summary>
        public void UpdateCommandStates()
        {
            ShowCustomStatementsCommand.RaiseCanExecuteChanged();
            ShowLicenseActivationCommand.RaiseCanExecuteChanged();
            ShowLicenseTransferCommand.RaiseCanExecuteChanged();
            OpenAboutDisplayCommand.RaiseCanExecuteChanged();
            OpenHelpFileCommand.RaiseCanExecuteChanged();
            NavigateToSelectedFolderCommand.RaiseCanExecuteChanged();
            NavigateToFolderParentCommand.RaiseCanExecuteChanged();
            FileManagerViewSelectedCommand.RaiseCanExecuteChanged();
            RefreshCurrentFolderCommand.RaiseCanExecuteChanged();
            FileManagerBackupFileSystemCommand.RaiseCanExecuteChanged();
            FileManagerRestoreFileSystemCommand.RaiseCanExecuteChanged();
            ShowDefaultRobotConfigurationCommand.RaiseCanExecuteChanged();
            SaveApplicationCommand.RaiseCanExecuteChanged();
            FindCommand.RaiseCanExecuteChanged();
            FindAllCommand.RaiseCanExecuteChanged();
            ReplaceCommand.RaiseCanExecuteChanged();
            ReplaceAllCommand.RaiseCanExecuteChanged();
            ImportCadFileCommand.RaiseCanExecuteChanged();
            DeleteVisualResourceCommand.RaiseCanExecuteChanged();
            EditVisualResourceCommand.RaiseCanExecuteChanged();
            GenerateStaticPickAndPlaceApplicationSampleCommand.RaiseCanExecuteChanged();
            GenerateDualStereoPickAndPlaceApplicationSampleCommand.RaiseCanExecuteChanged();
            GenerateObjectFinderPickAndPlaceApplicationSampleCommand.RaiseCanExecuteChanged();
        }
    }
}
