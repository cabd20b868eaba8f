using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Processes.Robot.AutoStart;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.AutoStart
{
    /// <summary>
    /// Single-step process that reads the controller's auto-start settings, offers the projects
    /// stored in the controller's flash as the auto-start project, and writes the settings back.
    /// Once written, the user is told and the window closes as accepted.
    /// </summary>
    internal class ConfigureAutoStartViewModel : UIRobotProcess
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConfigureAutoStartProcess process;

        public ConfigureAutoStartProcess Process => process;

        public ConfigureAutoStartViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IGDSPromptService calvoBexPromptService, ControllerHelper controllerHelper, ProjectManager projectManager, int robotNumber)
            : base(languageService, logService, notificationService, controllerHelper)
        {
            this.calvoBexPromptService = calvoBexPromptService;

            // The dispatcher is set before Initialize runs.
            process = new ConfigureAutoStartProcess(languageService, logService, controllerHelper, robotNumber)
            {
                Dispatcher = new WpfProcessDispatcher()
            };
            // Both handlers are attached before Initialize, so an error or completion raised
            // during it is not missed.
            process.ErrorDetected += exception => DisplayError(exception);
            process.PropertyChanged += Process_PropertyChanged;
            process.Initialize();
            // Added after Initialize. Distinct keeps a project name that appears more than once in
            // flash to one entry.
            process.Settings.AvailableProjects.AddRange(projectManager.FlashProjects.Select(p => p.Name).Distinct());

            // Previous and Next are off because there is only this step. The window ends on
            // completion or close.
            var step = new StepBase(languageService, logService, "StepAutoStartTemplate")
            {
                Title = Translate("CALVOBEX_ConfigureAutoStartView_Title"),
                IsPreviousAvailable = false,
                IsNextAvailable = false
            };
            ProcessSteps.Add(step);
            CurrentStep = ProcessSteps.First();
        }

        private void Process_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The value is checked too, so IsComplete turning back to false never closes the
            // window.
            if (e.PropertyName == nameof(ConfigureAutoStartProcess.IsComplete) && process.IsComplete)
            {
                calvoBexPromptService.NotifyAutoStartUpdated();
                CloseCommand.Execute();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detached before the process is disposed, so nothing raised while it is disposed can
            // close the window again.
            process.PropertyChanged -= Process_PropertyChanged;
            process.Dispose();
            base.Dispose(disposing);
        }
    }
}
