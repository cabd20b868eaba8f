using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation
{
    /// <summary>
    /// The errors shown in the compilation results, with the one the user selected. Editors
    /// replace the syntax errors of their file whenever their parser completes; each compile on
    /// the controller replaces the project's compilation errors.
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
        /// Replaces the controller's compilation errors listed for the project with the given ones,
        /// each in the project's file of its name.
        /// </summary>
        public void UpdateControllerResults(GplProject project, IEnumerable<ProjectCompilationError> errors)
        {
            lock (lockObject)
            {
                foreach (var error in CompilationErrors.OfType<CompilationError>().Where(e => e.Project?.Name == project?.Name).ToArray())
                    CompilationErrors.Remove(error);
                foreach (var error in errors)
                    CompilationErrors.Add(new CompilationError(project, project?.Files.FirstOrDefault(f => string.Compare(f.Name, error.File, true) == 0), error.Line, error.Message));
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
