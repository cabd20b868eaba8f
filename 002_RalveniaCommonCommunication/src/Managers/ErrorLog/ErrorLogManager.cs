/*
 * Keeps a local copy of the controller's error messages. ClearLog and UpdateLog each pass an
 * action to the inherited BeginInvoke that calls the controller and stores the returned messages.
 * Each action raises MessagesUpdated in a finally block, so listeners hear back after every
 * attempt, even when the controller call throws.
 */
using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers.ErrorLog
{
    public class ErrorLogManager: ManagerControllerBase
    {
        public event EventHandler<EventArgs> MessagesUpdated;

        public string[] Messages { get; private set; }

        public ErrorLogManager(ILanguageService languageService, ILogService logService, ControllerHelper controller)
            : base(languageService, logService, controller, "ErrorLogManager", false)
        {
            // Starts empty so Messages is never null before the first read.
            Messages = new string[0];
        }
        
        public void ClearLog()
        {
            Action action = new Action(() =>
            {
                    try
                    {
                        Controller.SystemInfo.ClearErrorMessages();
                        // Read back after clearing rather than set to empty, so Messages matches
                        // whatever the controller still reports.
                        Messages = Controller.SystemInfo.GetErrorMessages();
                    }
                    finally
                    {
                        // Raised even on failure; in that case Messages still holds the previous
                        // list.
                        OnMessagesUpdated();
                    }
            });

            BeginInvoke(action);
        }

        public void UpdateLog()
        {
            Action action = new Action(() =>
            {
                    try
                    {
                        Messages = Controller.SystemInfo.GetErrorMessages();
                    }
                    finally
                    {
                        OnMessagesUpdated();
                    }
            });

            BeginInvoke(action);
        }

        private void OnMessagesUpdated()
        {
            if (MessagesUpdated != null)
            {
                MessagesUpdated(this, EventArgs.Empty);
            }
        }
    }
}
