using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Pendant
{
    /// <summary>
    /// View model of the floating jog pendant opened from a robot process. The view drives the
    /// jog manager directly (jog start/stop and system speed).
    /// </summary>
    public class PendantViewModel : ViewModelBase
    {
        /// <summary>The jog manager the pendant buttons act on; enabled for the pendant's lifetime.</summary>
        public JogControlManager Manager { get; private set; }

        /// <summary>Called when the pendant asks its window to close.</summary>
        public Action Close { get; set; }

        public PendantViewModel(ILanguageService languageService, ILogService logService, IJogDriver jogDriver, ControllerHelper controller)
            : base(languageService, logService)
        {
            Manager = new JogControlManager(languageService, logService, jogDriver, controller);
            Manager.ErrorDetected += OnErrorDetected;
            Manager.Enable();
        }

        protected override void Dispose(bool disposing)
        {
            // Disabling the manager also stops a jog that is still running.
            Manager.Disable();
            Manager.ErrorDetected -= OnErrorDetected;
            base.Dispose(disposing);
        }
    }
}
