using System;
using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization.UI.ViewModels.RobotConfiguration;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Settings.DefaultRobot
{
    /// <summary>
    /// Changes the default robot: the robot options live in <see cref="Properties"/>, and the update
    /// command writes the built descriptor and tool into the default robot descriptor context.
    /// </summary>
    public class DefaultRobotConfigurationViewModel : ViewModelBase
    {
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly VisualResourceManager visualResourceManager;

        /// <summary>The robot options; the opener sets CanChangeDefaultRobotConfiguration.</summary>
        public RobotConfigurationProperties Properties { get; private set; }

        /// <summary>Called to close the dialog.</summary>
        public Action OnClose { get; set; }

        public DelegateCommand CloseCommand { get; private set; }

        public DelegateCommand UpdateDefaultRobotCommand { get; private set; }

        public DefaultRobotConfigurationViewModel(ILanguageService languageService, ILogService logService, IKinematicService kinematicService,
            IRobotDescriptorContext robotDescriptorContext, VisualResourceManager visualResourceManager)
            : base(languageService, logService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.visualResourceManager = visualResourceManager;
            Properties = new RobotConfigurationProperties(languageService, logService, kinematicService, robotDescriptorContext, visualResourceManager);
            Properties.PropertyChanged += Properties_PropertyChanged;

            CloseCommand = new DelegateCommand(() => OnClose?.Invoke());
            // The unknown robot builds no descriptor, and a connected robot keeps its own.
            UpdateDefaultRobotCommand = new DelegateCommand(OnUpdateDefaultRobot,
                () => Properties.CanChangeDefaultRobotConfiguration && !Properties.IsUnknownSelected);

            // The context and resource manager outlive this dialog. Dispose removes these
            // handlers, or the dialog would stay referenced and keep reacting.
            robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_Changed;
            robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
            visualResourceManager.PropertyChanged += VisualResourceManager_PropertyChanged;
        }

        private void OnUpdateDefaultRobot()
        {
            // With no descriptor, neither the tool nor the descriptor is written, so the context
            // never gets half an update.
            var descriptor = Properties.BuildDescriptor();
            if (descriptor == null)
            {
                return;
            }

            robotDescriptorContext.ToolTransformation = Properties.DefaultTool;
            robotDescriptorContext.RobotDescriptor = descriptor;
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These two are the inputs the command's CanExecute reads. IsUnknownSelected follows
            // the selected model.
            if (e.PropertyName == nameof(RobotConfigurationProperties.SelectedRobotModel) ||
                e.PropertyName == nameof(RobotConfigurationProperties.CanChangeDefaultRobotConfiguration))
            {
                UpdateDefaultRobotCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>A descriptor changed elsewhere reloads the options on the UI thread.</summary>
        private void RobotDescriptorContext_Changed(object sender, EventArgs e)
        {
            BeginInvoke(Properties.Update);
        }

        private void RobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRobotDescriptorContext.ToolTransformation))
            {
                // The tool is read when the queued call runs, so the latest value is taken, not
                // the one at the time of the event.
                BeginInvoke(() => Properties.DefaultTool = new GplTransform(robotDescriptorContext.ToolTransformation));
            }
        }

        private void VisualResourceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change reloads the CAD resources, whatever its name.
            BeginInvoke(Properties.InitializeCadResources);
        }

        /// <summary>
        /// Unhooks everything hooked in the constructor, including Properties.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            robotDescriptorContext.DescriptorChanged -= RobotDescriptorContext_Changed;
            robotDescriptorContext.PropertyChanged -= RobotDescriptorContext_PropertyChanged;
            visualResourceManager.PropertyChanged -= VisualResourceManager_PropertyChanged;
            Properties.PropertyChanged -= Properties_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
