/*
 * Holds the options of a find or replace operation as properties that raise change notifications
 * through UpdateValue, and keeps a history of recent find texts. UpdateFindHistory is the only
 * method here that changes the history. It takes the current FindText and keeps the list
 * most-recent-first, capped at ten entries. IsReplace is derived from Mode, so the Mode setter
 * raises a second notification for it. The constructor makes SelectedProject the default scope and
 * creates an empty history.
 */
using System.Diagnostics;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    public class FindReplaceSettings : NotifierBase
    {
        private string findText;
        public string FindText {
            get
            {
                return findText;
            }
            set
            {
                UpdateValue(value, ref findText);
            }
        }

        /// <summary>
        /// Assigned once in the constructor, so later updates change this same collection instance.
        /// </summary>
        public ExtendedObservableCollection<string> FindHistory { get; private set; }

        private string replaceText;
        public string ReplaceText
        {
            get
            {
                return replaceText;
            }
            set
            {
                UpdateValue(value, ref replaceText);
            }
        }

        private bool matchCase;
        public bool MatchCase
        {
            get
            {
                return matchCase;
            }
            set
            {
                UpdateValue(value, ref matchCase);
            }
        }

        private bool matchWholeWord;
        public bool MatchWholeWord
        {
            get
            {
                return matchWholeWord;
            }
            set
            {
                UpdateValue(value, ref matchWholeWord);
            }
        }

        private bool searchUp;
        public bool SearchUp
        {
            get
            {
                return searchUp;
            }
            set
            {
                UpdateValue(value, ref searchUp);
            }
        }

        private FindReplaceSearchType searchType;
        public FindReplaceSearchType SearchType
        {
            get
            {
                return searchType;
            }
            set
            {
                UpdateValue(value, ref searchType);
            }
        }

        private FindReplaceScope scope;
        public FindReplaceScope Scope
        {
            get
            {
                return scope;
            }
            set
            {
                UpdateValue(value, ref scope);
            }
        }

        private FindReplaceMode mode;
        public FindReplaceMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                // IsReplace has no setter or backing field, so nothing else tells bindings that it
                // changed. The extra notification is raised only when UpdateValue returns true for
                // Mode.
                if (UpdateValue(value, ref mode))
                {
                    OnPropertyChanged("IsReplace");
                }
            }
        }

        public bool IsReplace => mode == FindReplaceMode.Replace;

        public FindReplaceSettings()
        {
            this.Scope = FindReplaceScope.SelectedProject;
            this.FindHistory = new ExtendedObservableCollection<string>();
        }

        public void UpdateFindHistory()
        {
            // Debug.Assert is dropped from release builds; the constructor is the only place that
            // assigns FindHistory.
            Debug.Assert(FindHistory != null);

            var text = this.FindText;
            // Null or empty text leaves both the history and FindText untouched.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // If the item already exists, move it to the front
            if (FindHistory.Contains(text))
            {
                // Contains and IndexOf use case-sensitive string equality, so "Foo" and "foo" are
                // separate entries. For example, the list ["a","b","c"] with the text "b" gives
                // Move(1,0), which yields ["b","a","c"] and adds no duplicate.
                var index = FindHistory.IndexOf(text);
                FindHistory.Move(index, 0);
            }
            // Otherwise, if there is at least one item in the list, insert the new text at the front
            else if (FindHistory.Count > 0)
            {
                FindHistory.Insert(0, text);
            }
            // Otherwise, if the list is empty, add the new text
            else
            {
                FindHistory.Add(text);
            }

            // Remove any extra items from the end of the list
            while (FindHistory.Count > 10)
            {
                // Trims from the end. Example: a new eleventh text pushes out the least recently
                // searched entry, which leaves ten.
                FindHistory.Remove(FindHistory.Last());
            }

            // Reassign the find text to ensure the combo box displays it properly
            // See AWCIDE-169 for details
            FindText = text;
        }
    }
}
