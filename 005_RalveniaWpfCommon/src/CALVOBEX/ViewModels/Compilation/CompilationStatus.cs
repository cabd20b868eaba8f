using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation
{
    /// <summary>
    /// The errors shown in the compilation results, with the one the user selected. Editors
    /// replace the syntax errors of their file whenever their parser completes.
    /// </summary>
    public class CompilationStatus : NotifierBase
    {
        private readonly object lockObject = new object();
        private CompilationErrorBase selectedError;

        public ObservableCollection<CompilationErrorBase> CompilationErrors { get; } = new ObservableCollection<CompilationErrorBase>();

        public CompilationErrorBase SelectedError
        {
            get => selectedError;
            set => UpdateValue(value, ref selectedError);
        }

        /// <summary>
        /// Replaces the syntax errors listed for the file with the given parse errors.
        /// </summary>
        public void UpdateEditorResults(GplProject project, GplFile file, IEnumerable<IParseError> parseErrors)
        {
            lock (lockObject)
            {
                RemoveSyntaxErrors(project, file);
                foreach (var parseError in parseErrors)
                    CompilationErrors.Add(new SyntaxError(project, file, parseError));
            }
            OnPropertyChanged(nameof(CompilationErrors));
        }

        /// <summary>
        /// Removes the syntax errors listed for the file, e.g. when its editor closes.
        /// </summary>
        public void RemoveSyntaxFileContent(GplProject project, GplFile file)
        {
            lock (lockObject)
                RemoveSyntaxErrors(project, file);
            OnPropertyChanged(nameof(CompilationErrors));
        }

        private void RemoveSyntaxErrors(GplProject project, GplFile file)
        {
            foreach (var error in CompilationErrors.OfType<SyntaxError>().Where(e => e.Project == project && e.File == file).ToArray())
                CompilationErrors.Remove(error);
        }
    }
}
