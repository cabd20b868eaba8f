using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers.Output
{
    /// <summary>
    /// Collects the controller's event stream while connected: program output (text written by
    /// running programs) and system messages (errors). <see cref="Output"/> shows the kinds
    /// selected, oldest first, keeping at most <see cref="EventClientClass.MaxOutputLines"/> items.
    /// </summary>
    public class OutputManager : ManagerControllerBase
    {
        /// <summary>
        /// Guards items between the event handler and the readers.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly List<OutputItem> items = new List<OutputItem>();
        private EventClientClass eventClient;
        private bool showProgramMessages = true;
        private bool showSystemMessages = true;

        public bool ShowProgramMessages
        {
            get { return this.showProgramMessages; }
            set
            {
                if (this.UpdateValue(value, ref this.showProgramMessages, nameof(ShowProgramMessages)))
                    this.OnPropertyChanged(nameof(Output));
            }
        }

        public bool ShowSystemMessages
        {
            get { return this.showSystemMessages; }
            set
            {
                if (this.UpdateValue(value, ref this.showSystemMessages, nameof(ShowSystemMessages)))
                    this.OnPropertyChanged(nameof(Output));
            }
        }

        /// <summary>
        /// Counts every kept item, whatever the show flags are.
        /// </summary>
        public int ProgramMessageCount => this.Items().Count(i => i.IsProgramOutput);

        public int SystemMessageCount => this.Items().Count(i => i.IsSystemOutput);

        /// <summary>The text of the shown items, one item per line.</summary>
        public string Output => string.Join(Environment.NewLine, this.Items()
            .Where(i => (i.IsProgramOutput && this.showProgramMessages) || (i.IsSystemOutput && this.showSystemMessages))
            .Select(i => i.Text));

        public OutputManager(ILanguageService languageService, ILogService logService, ControllerHelper controller)
            : base(languageService, logService, controller, nameof(OutputManager))
        {
        }

        public void Clear()
        {
            lock (this.lockObject)
            {
                this.items.Clear();
            }
            this.OnOutputChanged();
        }

        protected override void OnEnable()
        {
            this.Controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
            // Already connected when enabled: the stream is opened now, since no change event will
            // come.
            if (this.Controller.IsActive)
                this.Controller_ConnectionStateChanged(true);
        }

        protected override void OnDisable()
        {
            this.Controller.ConnectionStateChanged -= this.Controller_ConnectionStateChanged;
            // Drops the stream; the collected items are kept.
            this.Controller_ConnectionStateChanged(false);
        }

        /// <summary>
        /// Copied under the lock so callers enumerate without holding it.
        /// </summary>
        private OutputItem[] Items()
        {
            lock (this.lockObject)
            {
                return this.items.ToArray();
            }
        }

        /// <summary>Opens the event stream on connect and drops it on disconnect.</summary>
        private void Controller_ConnectionStateChanged(bool isConnected)
        {
            // The old client is always dropped first, so a repeated connect never subscribes
            // twice.
            if (this.eventClient != null)
            {
                this.eventClient.GplEvent -= this.EventClient_GplEvent;
                this.eventClient = null;
            }

            if (isConnected)
            {
                // If ConnectEvent returns null, the stream stays closed until the next connect.
                this.eventClient = this.Controller.Handle.ConnectEvent(this.Controller.Address);
                if (this.eventClient != null)
                    this.eventClient.GplEvent += this.EventClient_GplEvent;
            }
        }

        private void EventClient_GplEvent(ArrayList events)
        {
            var added = new List<OutputItem>();
            foreach (GPLEventObj e in events)
            {
                // Invalid events are skipped, and codes other than output and error status are
                // ignored.
                if (!e.EventValid)
                    continue;
                if (e.EventCode == GPLEventObj.GPLEvents.EventOutput)
                    added.Add(new OutputItem(e.EventData, true));
                else if (e.EventCode == GPLEventObj.GPLEvents.EventErrorStatus)
                    added.Add(new OutputItem(string.IsNullOrEmpty(e.EventThread) ? e.StatusString : e.EventThread + ": " + e.StatusString, false));
            }
            // A batch with nothing kept raises no change.
            if (added.Count == 0)
                return;

            lock (this.lockObject)
            {
                this.items.AddRange(added);
                // The oldest items go first. If the limit were 1000, then with 1003 items the
                // first 3 are removed.
                if (this.items.Count > EventClientClass.MaxOutputLines)
                    this.items.RemoveRange(0, this.items.Count - EventClientClass.MaxOutputLines);
            }
            // Notified after the lock is released.
            this.OnOutputChanged();
        }

        private void OnOutputChanged()
        {
            this.OnPropertyChanged(nameof(Output));
            this.OnPropertyChanged(nameof(ProgramMessageCount));
            this.OnPropertyChanged(nameof(SystemMessageCount));
        }
    }
}
