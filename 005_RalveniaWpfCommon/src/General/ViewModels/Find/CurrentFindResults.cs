using System.Collections.Generic;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.General.ViewModels.Find
{
    /// <summary>
    /// Results of the last find, shared by the find results window and the editors, together
    /// with the editor position the next find starts from.
    /// </summary>
    public class CurrentFindResults : NotifierBase
    {
        private FindResultBase selectedResult;

        /// <summary>Results of the last find.</summary>
        public ExtendedObservableCollection<FindResultBase> Results { get; private set; }

        /// <summary>The result selected in the results window.</summary>
        public FindResultBase SelectedResult
        {
            get => selectedResult;
            set => UpdateValue(value, ref selectedResult);
        }

        /// <summary>Position in the editor where find was started from.</summary>
        public FindDocumentPosition Position { get; private set; }

        public CurrentFindResults()
        {
            Results = new ExtendedObservableCollection<FindResultBase>();
            Position = new FindDocumentPosition();
            ClearCursorPosition();
        }

        public void SetCursorPosition(GplProject project, GplFile file, int cursorPosition, int lineNumber)
        {
            Position.Project = project;
            Position.File = file;
            Position.Offset = cursorPosition;
            Position.LineNumber = lineNumber;
        }

        /// <summary>An offset of -1, with null project and file, means no start position is recorded.</summary>
        public void ClearCursorPosition()
        {
            Position.Project = null;
            Position.File = null;
            Position.Offset = -1;
            Position.LineNumber = -1;
        }

        /// <summary>
        /// The collection is refilled in place, so bindings to Results stay attached; the extra
        /// notification tells views to refresh the whole list.
        /// </summary>
        public void Update(IEnumerable<FindResultBase> results)
        {
            Results.Clear();
            Results.AddRange(results);
            OnPropertyChanged(nameof(Results));
        }
    }
}
