/*
 * Mirrors an OutputManager's output text, system and program message counts and visibility flags
 * as bindable properties. The constructor takes a first snapshot through Update, and later calls
 * to Update refresh it from the manager. The two visibility properties also write back, so a view
 * toggling them changes what the manager shows.
 */
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution
{
    public class GplOutputHelper : NotifierBase
    {
        private readonly OutputManager outputManager;

        private string gplOutput;
        private int gplSystemMessageCount;
        private int gplProgramMessageCount;
        private bool gplShowSystemMessages;
        private bool gplShowProgramMessages;

        public string GplOutput
        {
            get => this.gplOutput;
            set => this.UpdateValue(value, ref this.gplOutput);
        }

        public int GplSystemMessageCount
        {
            get => this.gplSystemMessageCount;
            set => this.UpdateValue(value, ref this.gplSystemMessageCount);
        }

        public int GplProgramMessageCount
        {
            get => this.gplProgramMessageCount;
            set => this.UpdateValue(value, ref this.gplProgramMessageCount);
        }

        public bool GplShowSystemMessages
        {
            get => this.gplShowSystemMessages;
            set
            {
                // Forwards to the manager only when UpdateValue reports a change, so setting the
                // same value again doesn't write back.
                if (this.UpdateValue(value, ref this.gplShowSystemMessages))
                    this.outputManager.ShowSystemMessages = value;
            }
        }

        public bool GplShowProgramMessages
        {
            get => this.gplShowProgramMessages;
            set
            {
                if (this.UpdateValue(value, ref this.gplShowProgramMessages))
                    this.outputManager.ShowProgramMessages = value;
            }
        }

        public GplOutputHelper(OutputManager outputManager)
        {
            this.outputManager = outputManager;

            this.Update();
        }

        /// <summary>
        /// Copies every mirrored value from the manager. The visibility flags go through their
        /// setters, so a changed flag is written back to the manager, which already holds that
        /// value.
        /// </summary>
        internal void Update()
        {
            this.GplOutput = this.outputManager.Output;

            this.GplSystemMessageCount = this.outputManager.SystemMessageCount;
            this.GplProgramMessageCount = this.outputManager.ProgramMessageCount;
            this.GplShowSystemMessages = this.outputManager.ShowSystemMessages;
            this.GplShowProgramMessages = this.outputManager.ShowProgramMessages;
        }
    }
}
