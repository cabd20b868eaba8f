using System.Linq;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
    /// <summary>
    /// Working parameters for a given find or replace operation.
    /// </summary>
    public class FindReplaceSettings : NotifierBase
    {
        #region Private Fields
        private string findText;
        private string replaceText;
        private bool matchCase;
        private bool matchWholeWord;
        private bool searchUp;
        private FindReplaceSearchType searchType;
        private FindReplaceScope scope;
        private FindReplaceMode mode;
        #endregion

        #region Public Properties
        /// <summary>
        /// Our regex to use in the find.
        /// </summary>
        public string FindText
        {
            get { return findText; }
            set
            {
                // UpdateValue raises change notification under the given name, so the string must
                // match the property name.
                UpdateValue(value, ref findText, "FindText");
            }
        }

        /// <summary>
        /// Gets the AC list for find.
        /// </summary>
        /// <remarks>This is a view list of recently searched items so can show
        /// when you enter the find box.</remarks>
        public ExtendedObservableCollection<string> FindHistory { get; private set; }

        /// <summary>
        /// Our regex to use in the replace.
        /// </summary>
        public string ReplaceText
        {
            get { return replaceText; }
            set
            {
                UpdateValue(value, ref replaceText, "ReplaceText");
            }
        }

        /// <summary>
        /// If match case is on.
        /// </summary>
        public bool MatchCase
        {
            get { return matchCase; }
            set
            {
                UpdateValue(value, ref matchCase, "MatchCase");
            }
        }

        /// <summary>
        /// If match whole word is on.
        /// </summary>
        public bool MatchWholeWord
        {
            get { return matchWholeWord; }
            set
            {
                UpdateValue(value, ref matchWholeWord, "MatchWholeWord");
            }
        }

        /// <summary>
        /// If we are seaching up.
        /// </summary>
        public bool SearchUp
        {
            get { return searchUp; }
            set
            {
                UpdateValue(value, ref searchUp, "SearchUp");
            }
        }

        /// <summary>
        /// Either going down, up or wrapping around.
        /// </summary>
        public FindReplaceSearchType SearchType
        {
            get { return searchType; }
            set
            {
                UpdateValue(value, ref searchType, "SearchType");
            }
        }

        /// <summary>
        /// The area we are searching.
        /// </summary>
        public FindReplaceScope Scope
        {
            get { return scope; }
            set
            {
                UpdateValue(value, ref scope, "Scope");
            }
        }

        /// <summary>
        /// The mode we are in. Find or Replace.
        /// </summary>
        public FindReplaceMode Mode
        {
            get { return mode; }
            set
            {
                if (UpdateValue(value, ref mode, "Mode"))
                {
                    // IsReplace is derived from Mode, so its change notice is raised only when
                    // Mode really changed.
                    OnPropertyChanged("IsReplace");
                }
            }
        }

        /// <summary>
        /// Helper to determine if we are replacing.
        /// </summary>
        public bool IsReplace
        {
            get { return mode == FindReplaceMode.Replace; }
        }
        #endregion

        #region Public Methods
        public FindReplaceSettings()
        {
            // Defaults...
            Scope = FindReplaceScope.SelectedProject;
            // History starts empty; UpdateFindHistory fills it, most recent first.
            FindHistory = new ExtendedObservableCollection<string>();
        }

        /// <summary>
        /// Update the local find history.
        /// </summary>
        /// <remarks>This will use an AC editor to provide a context sensitive
        /// list of recently used finds.</remarks>
        public void UpdateFindHistory()
        {
            string entry = this.FindText;
            // Null or empty find text is never recorded.
            if (string.IsNullOrEmpty(entry))
            {
                return;
            }

            if (this.FindHistory.Contains(entry))
            {
                int pastIndex = this.FindHistory.IndexOf(entry);
                // A repeated entry is moved to the front rather than added again, keeping entries
                // unique.
                this.FindHistory.Move(pastIndex, 0);
            }
            else if (this.FindHistory.Count > 0)
            {
                this.FindHistory.Insert(0, entry);
            }
            else
            {
                this.FindHistory.Add(entry);
            }

            // Caps the list at the ten most recent entries by removing from the end.
            while (this.FindHistory.Count > 10)
            {
                this.FindHistory.Remove(this.FindHistory.Last());
            }

            // This will make 100% sure the property changed is raised.
            this.FindText = entry;
        }
        #endregion
    }
}
