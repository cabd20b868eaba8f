/*
 * Shows an exception to the user in a modal error message box, marshalling to the WPF UI thread
 * when called from another thread. The text comes from BuildErrorMessage, which turns
 * communication error codes into translated texts through the language service. It also flattens
 * aggregate exceptions into one line per inner exception, recursively. The caption and enum texts
 * are looked up by key each time an error is displayed.
 */
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Communication.Protocols.PVRemote.Client;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Common.Communication.Controllers;
using System.Text;
using System.Threading;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Wpf.Common.Resources.Services.Notification
{
    /// <summary>
    /// Concrete implementation of the <see cref="INotificationService"/>.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly ILanguageService languageService;

        #region Constructor
        /// <summary>
        /// Instantiates a new <see cref="NotificationService"/> object.
        /// </summary>
        /// <param name="languageService"></param>
        public NotificationService(ILanguageService languageService)
        {
            this.languageService = languageService;
        }
        #endregion 

        #region Private Properties
        /// <summary>
        /// False when there is no current Application or dispatcher, since null never equals the
        /// current thread.
        /// </summary>
        bool IsOnUIThread
        {
            get
            {
                return System.Windows.Application.Current?.Dispatcher?.Thread == Thread.CurrentThread;
            }
        }
        #endregion

        #region INotificationService Members
        /// <summary>
        /// Displays the error message to the user.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="beginInvoke"></param>
        public void DisplayError(Exception ex, bool beginInvoke = true)
        {
            Action task = new Action(() => DisplayErrorInternal(ex));

            // On the UI thread the message box is shown at once and beginInvoke is ignored.
            if (IsOnUIThread)
            {
                task();
            }
            else
            {
                if (beginInvoke)
                {
                    // With no current Application the null-conditional skips the call, and nothing
                    // is shown.
                    System.Windows.Application.Current?.Dispatcher.SafeBeginInvoke(task);
                }
                else
                {
                    System.Windows.Application.Current?.Dispatcher.SafeInvoke(task);
                }
            }
        }
        #endregion

        #region Private Methods
        void DisplayErrorInternal(Exception ex)
        {
            string caption = Translate("ErrorDetected_Caption");
            string message = BuildErrorMessage(ex);

            // When no active window is found, the box is shown without an owner window.
            System.Windows.Window window = WindowUtils.GetActiveWindow();
            if (window != null)
            {
                System.Windows.MessageBox.Show(window, message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else
            {
                System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        

        string BuildErrorMessage(Exception ex)
        {
            string message = ex.Message;

            //Check if this exception contains an error code and, if present, build
            //a message using that error code.
            CommunicationException cex = ex as CommunicationException;
            if (cex != null)
            {
                int errorCode = cex.ErrorCode;
                string key = "";
                string errorText = string.Empty;

                // The three enums are tried in order and the first one that defines the code wins,
                // so a value defined in more than one enum gets the earlier enum's text. Each key
                // is built from the enum member name, for example Enum_ControllerError_ followed
                // by that name.
                if (IsEnumerationDefined<ErrorCodes>(errorCode))
                {
                    ErrorCodes code = (ErrorCodes)cex.ErrorCode;
                    key = string.Format("Enum_ErrorCodes_{0}", code);
                    errorText = Translate(key);
                }
                else if (IsEnumerationDefined<ControllerError>(errorCode))
                {
                    ControllerError code = (ControllerError)cex.ErrorCode;
                    key = string.Format("Enum_ControllerError_{0}", code);
                    errorText = Translate(key);
                }
                else if (IsEnumerationDefined<SerializationErrorCodes>(errorCode))
                {
                    SerializationErrorCodes code = (SerializationErrorCodes)cex.ErrorCode;
                    key = string.Format("Enum_SerializationErrorCodes_{0}", code);
                    errorText = Translate(key);
                }

                // A translation equal to its key is taken as missing. When no enum defines the
                // code, key and errorText are both empty and so also equal, so that case ends here
                // too. The message then becomes the code text from StringUtils.ToString, a space,
                // and the exception message.
                if (errorText == key)
                {
                    message = StringUtils.ToString(cex.ErrorCode) + " " +  ex.Message;
                }
                else
                {
                    message = errorText;
                }
            }

            AggregateException aex = ex as AggregateException;
            if (aex != null)
            {
                StringBuilder messages = new StringBuilder();
                // Each inner exception is built recursively, so nested aggregates and inner
                // communication errors are handled too. The result has one line per inner
                // exception, and an aggregate with no inner exceptions gives an empty message.
                foreach (Exception inner in aex.InnerExceptions)
                {
                    string msg = BuildErrorMessage(inner);
                    messages.AppendLine(msg);
                }
                message = messages.ToString();
            }

            return message;
        }

        string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }

        bool IsEnumerationDefined<T>(int value)
            where T : Enum
        {
            // Enum.IsDefined throws ArgumentException when T's underlying type is not int, so
            // every enum passed here with an int must be int-based.
            return Enum.IsDefined(typeof(T), value);
        }
        #endregion
    }
}
