using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Common.Communication.Managers.Dialog
{
    /// <summary>
    /// Represents a manager class that is used to control a base station's user dialog functions.
    /// </summary>
    public class DialogManager : ManagerControllerBase
    {
        private readonly BackgroundMonitor backgroundMonitor;
        private readonly DialogProperties dialogProperties;
        private readonly object lockObject;
        private readonly List<DialogButton> buttons;
        private readonly List<DialogField> fields;

        /// <summary>
        /// Gets the dialog properties.
        /// </summary>
        public DialogProperties Properties
        {
            get { return this.dialogProperties; }
        }

        /// <summary>
        /// Gets the dialog title.
        /// </summary>
        public string Title
        {
            // Wraps the title in centering HTML for display. The raw title is still available from
            // Properties.Title.
            get { return "<body><div style=\"text-align: center;\">" + this.dialogProperties.Title + "</div><body>"; }
        }

        /// <summary>
        /// Gets a value indicating whether the dialog is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return this.dialogProperties.Mode != DialogMode.None; }
        }

        /// <summary>
        /// Gets a value indicating whether a dialog's message mode is enabled.
        /// </summary>
        public bool IsMessageMode
        {
            get { return this.dialogProperties.Mode == DialogMode.Message; }
        }

        /// <summary>
        /// Gets a value indicating whether a dialog's parameter edit mode is enabled.
        /// </summary>
        public bool IsParameterEditMode
        {
            get { return this.dialogProperties.Mode == DialogMode.ParameterEdit || this.dialogProperties.Mode == DialogMode.SimpleParameterEdit; }
        }

        /// <summary>
        /// Gets a value indicating whether either a dialog's parameter edit mode or message mode is enabled.
        /// </summary>
        public bool IsParameterEditOrMessageMode
        {
            get { return this.IsParameterEditMode || this.IsMessageMode; }
        }

        /// <summary>
        /// Gets a value indicating whether a dialog's button list mode is enabled.
        /// </summary>
        public bool IsButtonListMode
        {
            get { return this.dialogProperties.Mode == DialogMode.ButtonList; }
        }

        /// <summary>
        /// Gets the dialog buttons that are displayed.
        /// </summary>
        public DialogButton[] Buttons
        {
            // Returns a copy taken under the lock, so callers can enumerate it while UpdateButtons
            // rebuilds the list.
            get { lock (this.lockObject) return buttons.ToArray(); }
        }

        /// <summary>
        /// Gets the dialog fields that are displayed.
        /// </summary>
        public DialogField[] Fields
        {
            get { lock (this.lockObject) return fields.ToArray(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogManager"/> class using the specified services and controller.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="controller">The controller.</param>
        public DialogManager(ILanguageService languageService, ILogService logService, ControllerHelper controller) :
            base(languageService, logService, controller, "DialogManager")
        {
            this.dialogProperties = new DialogProperties();
            this.dialogProperties.PropertyChanged += this.DialogProperties_PropertyChanged;
            this.lockObject = new object();
            this.buttons = new List<DialogButton>();
            this.fields = new List<DialogField>();
            this.backgroundMonitor = new BackgroundMonitor(logService, BackgroundMonitor);
            // The dialog configuration is polled every 250 ms while the monitor runs.
            this.backgroundMonitor.Interval = 250; // ms
            this.CanPause = true;
        } 

        /// <summary>
        /// Responds to the dialog with the specified button.
        /// </summary>
        /// <param name="buttonIndex">The index of the button to respond.</param>
        public void Respond(int buttonIndex)
        {
            if (this.dialogProperties.Mode == DialogMode.None) return;

            if(this.dialogProperties.Mode == DialogMode.ParameterEdit || this.dialogProperties.Mode == DialogMode.SimpleParameterEdit)
            {
                // Copies the UI field values back into dialogProperties by index before the
                // response is sent. This relies on fields lining up with the controller's field
                // order.
                for (int i = 0; i < this.fields.Count; i++)
                {
                    // Update any field values that have been changed but have not yet been updated via the TwoWay data binding.
                    dialogProperties.SetField(i, this.fields[i].Value);
                }
            }

            // Queued through BeginInvoke so the response is sent with the field values written
            // just above.
            Action respond = () => this.Controller.MiscellaneousInfo.SetDialogResponse(dialogProperties, buttonIndex);
            this.BeginInvoke(respond);
        }

        /// <summary>
        /// Enables the manager.
        /// </summary>
        protected override void OnEnable()
        {
            this.Controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
            // The button and field lists are filled now only when the controller is already
            // connected. Otherwise polling starts later, from ConnectionStateChanged.
            if (this.Controller.IsActive)
            {
                this.UpdateButtons();
                this.UpdateFields();
                this.backgroundMonitor.Start();
            }
            base.OnEnable();
        }

        /// <summary>
        /// Disables the manager.
        /// </summary>
        protected override void OnDisable()
        {
            this.Controller.ConnectionStateChanged -= this.Controller_ConnectionStateChanged;
            this.backgroundMonitor.Stop();
            // Clearing the properties raises the change events that empty the buttons and fields
            // and hide the dialog.
            this.dialogProperties.Clear();
            base.OnDisable();
        }

        private void Controller_ConnectionStateChanged(bool enabled)
        {
            if (enabled)
            {
                this.backgroundMonitor.Start();
            }
            else
            {
                this.backgroundMonitor.Stop();
                // A lost connection hides any open dialog, so it cannot be answered against a dead
                // controller.
                this.dialogProperties.Clear();
            }
        }

        private void DialogProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
            // Changes to ButtonLabels or ButtonResponses rebuild all buttons. Each rebuilt button
            // gets its index as its response, not a value from ButtonResponses.
            if (e.PropertyName == "ButtonLabels" || e.PropertyName == "ButtonResponses")
            {
                this.UpdateButtons();
            }
            if (e.PropertyName == "FieldLabels" || e.PropertyName == "FieldValues")
            {
                this.UpdateFields();
            }
            if (e.PropertyName == "Mode")
            {
                // A Mode change also raises the derived Is* properties, because they are computed
                // from Mode and carry no events of their own.
                this.OnPropertyChanged("IsVisible");
                this.OnPropertyChanged("IsMessageMode");
                this.OnPropertyChanged("IsParameterEditMode");
                this.OnPropertyChanged("IsButtonListMode");
                this.OnPropertyChanged("IsParameterEditOrMessageMode");
            }
        }

        private void UpdateButtons()
        {
            lock (this.lockObject)
            {
                var labels = this.dialogProperties.ButtonLabels;
                this.buttons.Clear();
                for (int i = 0; i < labels.Length; i++)
                {
                    // The response value is the button's position in the label list.
                    var button = new DialogButton(labels[i], i);
                    this.buttons.Add(button);
                }
            }
            // Raised outside the lock so handlers can read Buttons without deadlocking.
            this.OnPropertyChanged("Buttons");
        }

        private void UpdateFields()
        {
            lock (this.lockObject)
            {
                var fieldLabels = this.dialogProperties.FieldLabels;
                var fieldValues = this.dialogProperties.FieldValues;
                this.fields.Clear();
                for (int i = 0; i < fieldLabels.Length; i++)
                {
                    // Assumes FieldValues has at least as many entries as FieldLabels. A shorter
                    // array throws IndexOutOfRangeException.
                    var field = new DialogField(fieldLabels[i], fieldValues[i]);
                    this.fields.Add(field);
                }
            }
            this.OnPropertyChanged("Fields");
        }

        private void BackgroundMonitor()
        {
            // While paused no poll is made, so the shown dialog keeps its last state.
            if (this.IsPaused) return;
            this.Controller.MiscellaneousInfo.ReadDialogConfiguration(this.dialogProperties);
        }
    }
}
