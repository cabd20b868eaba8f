using System.Collections.Generic;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// Container for results from Find
    /// </summary>
    public class FindResults : NotifierBase
    {
        /// <summary>
        /// List of results from find
        /// </summary>
        public ExtendedObservableCollection<FindResult> Results { get; set; }

        private FindResult selectedResult;
        /// <summary>
        /// Returns the currently selected result
        /// </summary>
        public FindResult SelectedResult
        {
            get
            {
                return selectedResult;
            }
            set
            {
                UpdateValue(value, ref selectedResult);
            }
        }

        /// <summary>
        /// Position in the editor where find was started from
        /// </summary>
        public FindDocumentPosition Position { get; private set; }

        /// <summary>
        /// Initialize a new instance of the FindResults
        /// </summary>
        public FindResults()
        {
            Results = new ExtendedObservableCollection<FindResult>();
            Position = new FindDocumentPosition();
        }

        public void SetCursorPosition(GplProject project, GplFile file, int cursorPosition)
        {
            Position.Project = project;
            Position.File = file;
            Position.Offset = cursorPosition;
        }

        public void ClearCursorPosition()
        {
            Position.Project = null;
            Position.File = null;
            // An offset of -1, with null project and file, means no start position is recorded.
            Position.Offset = -1;
        }


        /// <summary>
        /// The collection is cleared and refilled in place, so bindings to Results stay attached.
        /// The extra notification tells views to refresh the whole list.
        /// </summary>
        public void Update(FindResult[] results)
        {
            Results.Clear();
            Results.AddRange(results);
            OnPropertyChanged("Results");
        }
    }
}
