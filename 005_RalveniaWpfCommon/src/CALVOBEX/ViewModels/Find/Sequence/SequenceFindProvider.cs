/*
 * Provides sequence search to the find framework. For each request it builds a
 * SequenceFindContext, fills it according to the settings' scope, and turns the find settings into
 * a regular expression run against each rendered line. FindAll returns every hit in scope and
 * FindNext the first one after the current position. Empty find text returns no results, and
 * replace order is left as given.
 */
using Ralvenia.Wpf.Common.Resources.Services.Find;
using System;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using System.Text.RegularExpressions;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence
{
    public class SequenceFindProvider : GplFindProviderBase
    {
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IStatementRegistry statementRegistry;

        public SequenceFindProvider(
            ILanguageService languageService,
            ProjectManager projectManager,
            SequenceDataManager sequenceDataManager,
            IStatementRegistry statementRegistry,
            Func<GplProject> getSelectedProject,
            Func<GplFile> getFocusedFile)
            : base(
                  languageService,
                  projectManager,
                  getSelectedProject,
                  getFocusedFile)
        {
            this.sequenceDataManager = sequenceDataManager;
            this.statementRegistry = statementRegistry;
        }

        /// <summary>
        /// Active when there is no current position; otherwise active only when the position's file
        /// is a sequence.
        /// </summary>
        public override bool IsActive()
        {
            var currentPosition = this.CurrentPosition;
            if (currentPosition == null)
                return true;

            var file = currentPosition.File;
            if (file == null)
                return false;

            return file.Kind == GplFileType.Sequence;
        }

        public override FindResultBase[] FindAll(FindReplaceSettings settings)
        {
            if (string.IsNullOrEmpty(settings.FindText))
                return new FindResultBase[0];

            var context = BuildFindContext(settings);

            var result = context.FindAll();

            return result;
        }

        public override FindResultBase FindNext(FindReplaceSettings settings)
        {
            if (string.IsNullOrEmpty(settings.FindText))
                return null;

            var currentPosition = this.CurrentPosition;
            if (currentPosition == null)
                return null;

            var context = BuildFindContext(settings);
            // The position's Offset is passed as the state index and LineNumber + 1 as the
            // threshold, so within that state only hits with a larger LineNumber are returned.
            return (SequenceFindResult)context.FindNext(currentPosition.Project, currentPosition.File, currentPosition.Offset, currentPosition.LineNumber + 1);
        }

        /// <summary>
        /// Returns the array unchanged, in the order received.
        /// </summary>
        public override FindResultBase[] SortForReplace(FindResultBase[] results)
        {
            return results;
        }

        #region Privates

        private SequenceFindContext BuildFindContext(FindReplaceSettings settings)
        {
            // The delegate captures settings, so each context applies the settings of the request
            // that built it.
            var context = new SequenceFindContext(
                this.LanguageService,
                this.ProjectManager,
                this.sequenceDataManager,
                this.statementRegistry,
                (file, text) =>
                {
                    return this.PerformFindInline(settings, file, text);
                }
            );

            // All adds flash, PC and memory projects in that order, which is also the order
            // FindNext walks them. A scope not listed here leaves the context empty.
            switch (settings.Scope)
            {
                case FindReplaceScope.All:
                    context.AddProjects(ProjectManager.FlashProjects);
                    context.AddProjects(ProjectManager.PCProjects);
                    context.AddProjects(ProjectManager.MemoryProjects);
                    break;
                case FindReplaceScope.Local:
                    context.AddProjects(ProjectManager.PCProjects);
                    break;
                case FindReplaceScope.Flash:
                    context.AddProjects(ProjectManager.FlashProjects);
                    break;
                case FindReplaceScope.Memory:
                    context.AddProjects(ProjectManager.MemoryProjects);
                    break;
                case FindReplaceScope.SelectedProject:
                    context.AddProject(this.SelectedProject);
                    break;
                case FindReplaceScope.SelectedDocument:
                    var selectedProject = this.SelectedProject;
                    var selectedFile = this.FocusedFile;
                    context.AddProjectFile(selectedProject, selectedFile);
                    break;
            }

            return context;
        }

        /// <summary>
        /// Returns null for non-sequence files; otherwise returns the first match of the built
        /// expression in text.
        /// </summary>
        private Match PerformFindInline(FindReplaceSettings settings, GplFile file, string text)
        {
            if (file.Kind != GplFileType.Sequence)
                return null;

            string findText = settings.FindText;
            bool matchCase = settings.MatchCase;
            bool wholeWord = settings.MatchWholeWord;
            // Without match case, normal and wildcard find text is lowered, while a regular
            // expression keeps its text and relies on IgnoreCase.
            if (!matchCase)
            {
                if (settings.SearchType != FindReplaceSearchType.RegularExpression)
                    findText = findText.ToLower();
                // The text is lowered and the regex runs case-insensitive.
                text = text.ToLower();
            }

            string expression = string.Empty;
            switch (settings.SearchType)
            {
                case FindReplaceSearchType.Normal:
                    // Escaped so the text matches literally; for example, "a.b" becomes "a\.b".
                    expression = Regex.Escape(findText);
                    break;
                case FindReplaceSearchType.RegularExpression:
                    expression = findText;
                    break;
                case FindReplaceSearchType.Wildcard:
                    // Anchored, so the pattern must cover the whole rendered line: "Move*" becomes
                    // "^Move.*$", and each "?" matches one character.
                    expression = "^" + Regex.Escape(findText).Replace("\\?", ".").Replace("\\*", ".*") + "$";
                    break;
            }
            if (wholeWord)
            {
                // Whole word requires no word character directly before or after the match.
                expression = @"(?<!\w)(?:" + expression + @")(?!\w)";
            }
            var regex = new Regex(expression, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            return regex.Match(text);
        }

        #endregion
    }
}
