/*
 * Carries out find next, find all, replace next or replace all as a background command; two
 * constructor flags choose which one. Each run builds a FindContext whose pairs come from the
 * scope in the settings, and PerformFindInline is used as its per-line match function. Results
 * then go to the caller's callbacks for listing, selecting or replacing. OnCanExecute blocks
 * running while the program is running, while the find text is empty, or while the chosen scope
 * has nothing to search.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class FindReplaceCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;

        /// <summary>
        /// True searches only and false replaces; together with isAll this selects one of the four
        /// operations in OnExecute.
        /// </summary>
        private readonly bool isFind;
        private readonly bool isAll;

        private readonly ProjectManager projectManager;
        private readonly FindReplaceSettings findReplaceSettings;

        private readonly Func<bool> getIsRunning;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getFocusedFile;
        private readonly Func<FindDocumentPosition> getFindPosition;
        private readonly Func<GplProject[]> getLocalProjects;
        private readonly Func<GplProject[]> getMemoryProjects;
        private readonly Func<GplProject[]> getFlashProjects;
        private readonly Action<FindResult[]> updateResults;
        private readonly Action<FindResult> selectResult;
        private readonly Action<FindResult, string> replaceResult;

        public FindReplaceCommand(ILanguageService languageService, ILogService logService, ProjectManager projectManager, FindReplaceSettings findReplaceSettings, bool find, bool all, Func<bool> getIsRunning, Func<GplProject> getSelectedProject, Func<GplFile> getFocusedFile, Func<FindDocumentPosition> getFindPosition, Func<GplProject[]> getLocalProjects, Func<GplProject[]> getMemoryProjects, Func<GplProject[]> getFlashProjects, Action<FindResult[]> updateResults, Action<FindResult> selectResult, Action<FindResult, string> replaceResult)
            : base(logService)
        {
            this.languageService = languageService;

            this.projectManager = projectManager;
            this.findReplaceSettings = findReplaceSettings;

            isFind = find;
            isAll = all;

            this.getIsRunning = getIsRunning;
            this.getSelectedProject = getSelectedProject;
            this.getFocusedFile = getFocusedFile;
            this.getFindPosition = getFindPosition;
            this.getLocalProjects = getLocalProjects;
            this.getMemoryProjects = getMemoryProjects;
            this.getFlashProjects = getFlashProjects;

            this.updateResults = updateResults;
            this.selectResult = selectResult;
            this.replaceResult = replaceResult;
        }

        /// <summary>
        /// A scope that none of the cases below handles leaves hasProject false, so the command
        /// stays disabled.
        /// </summary>
        protected override bool OnCanExecute()
        {
            if (getIsRunning.Invoke())
            {
                return false;
            }

            if (string.IsNullOrEmpty(findReplaceSettings.FindText))
            {
                return false;
            }

            var hasProject = false;
            switch (findReplaceSettings.Scope)
            {
                case FindReplaceScope.All:
                    hasProject = getLocalProjects.Invoke().Any() || getMemoryProjects.Invoke().Any() || getFlashProjects.Invoke().Any();
                    break;
                case FindReplaceScope.Memory:
                    hasProject = getMemoryProjects.Invoke().Any();
                    break;
                case FindReplaceScope.Flash:
                    hasProject = getFlashProjects.Invoke().Any();
                    break;
                case FindReplaceScope.Local:
                    hasProject = getLocalProjects.Invoke().Any();
                    break;
                case FindReplaceScope.SelectedProject:
                    hasProject = getSelectedProject.Invoke() != null;
                    break;
                case FindReplaceScope.SelectedDocument:
                    hasProject = getFocusedFile.Invoke() != null;
                    break;
            }

            return hasProject;
        }

        /// <summary>
        /// The find history is updated before the base class decides whether execution goes ahead.
        /// </summary>
        protected override bool OnBeforeExecution()
        {
            findReplaceSettings.UpdateFindHistory();
            return base.OnBeforeExecution();
        }

        protected override void OnExecute()
        {
            // The find text is checked again at execution time, so an empty text returns before
            // any search is built.
            if (string.IsNullOrEmpty(findReplaceSettings.FindText))
            {
                return;
            }

            if (isFind)
            {
                if (isAll)
                {
                    FindAll();
                }
                else
                {
                    FindNext();
                }
            }
            else
            {
                if (isAll)
                {
                    ReplaceAll();
                }
                else
                {
                    ReplaceNext();
                }
            }
        }

        private void FindNext()
        {
            var findContext = BuildFindContext();
            var currentPosition = getFindPosition.Invoke();
            var result = findContext.FindNext(currentPosition.Project, currentPosition.File, currentPosition.Offset);
            if (result != null)
            {
                selectResult.Invoke(result);
            }
        }

        private void FindAll()
        {
            var findContext = BuildFindContext();
            var results = findContext.FindAll();
            updateResults?.Invoke(results);
        }

        /// <summary>
        /// Replaces the next match after the current find position, found in the same way as
        /// FindNext, and not necessarily the text that is currently selected.
        /// </summary>
        private void ReplaceNext()
        {
            var findContext = BuildFindContext();
            var currentPosition = getFindPosition.Invoke();
            var replaceText = findReplaceSettings.ReplaceText;
            var result = findContext.FindNext(currentPosition.Project, currentPosition.File, currentPosition.Offset);
            if (result != null)
            {
                replaceResult.Invoke(result, replaceText);
            }
        }

        private void ReplaceAll()
        {
            var findContext = BuildFindContext();
            var replaceText = findReplaceSettings.ReplaceText;

            // All matches are collected before any replacement happens. Within each file they are
            // replaced from the highest offset down, so earlier offsets stay valid, e.g. with
            // matches at 5 and 20, replacing at 20 first leaves the match at 5 where it was.
            var results = findContext.FindAll().GroupBy(r => r.File).ToDictionary(t => t.Key, t => t.OrderByDescending(d => d.StartOffset).ToArray());
            foreach (var file in results)
            {
                foreach (var result in file.Value)
                {
                    replaceResult.Invoke(result, replaceText);
                }
            }
        }

        /// <summary>
        /// The order of the Add calls sets FindNext's traversal order. For All this is flash, then
        /// local, then memory projects. A scope not listed leaves the context empty.
        /// </summary>
        private FindContext BuildFindContext()
        {
            var findContext = new FindContext(languageService, projectManager, PerformFindInline);

            var scope = findReplaceSettings.Scope;
            switch (scope)
            {
                case FindReplaceScope.All:
                    findContext.AddProjects(getFlashProjects.Invoke());
                    findContext.AddProjects(getLocalProjects.Invoke());
                    findContext.AddProjects(getMemoryProjects.Invoke());
                    break;
                case FindReplaceScope.Local:
                    findContext.AddProjects(getLocalProjects.Invoke());
                    break;
                case FindReplaceScope.Flash:
                    findContext.AddProjects(getFlashProjects.Invoke());
                    break;
                case FindReplaceScope.Memory:
                    findContext.AddProjects(getMemoryProjects.Invoke());
                    break;
                case FindReplaceScope.SelectedProject:
                    findContext.AddProject(getSelectedProject.Invoke());
                    break;
                case FindReplaceScope.SelectedDocument:
                    var project = getSelectedProject.Invoke();
                    var file = getFocusedFile.Invoke();
                    // The focused file is paired with the selected project, and that project's
                    // cache path is where a file with no working lines is read from.
                    findContext.AddProjectFile(project, file);
                    break;
            }

            return findContext;
        }

        private System.Text.RegularExpressions.Match PerformFindInline(GplFile file, string text)
        {
            if (file.Kind != GplFileType.Basic)
            {
                // Returning null for any file that is not Basic ends FindInFile's match loop, so
                // such files never yield results.
                return null;
            }

            var currentSearchText = findReplaceSettings.FindText;
            var currentMatchCase = findReplaceSettings.MatchCase;
            var currentMatchWholeWord = findReplaceSettings.MatchWholeWord;

            // Case-insensitive search lowers the text and matches ignoring case; a RegularExpression
            // pattern is kept as written, so escapes such as \D and \W keep their meaning.
            if (!currentMatchCase)
            {
                if (findReplaceSettings.SearchType != FindReplaceSearchType.RegularExpression)
                {
                    currentSearchText = currentSearchText.ToLower();
                }
                text = text.ToLower();
            }

            var pattern = string.Empty;
            switch (findReplaceSettings.SearchType)
            {
                case FindReplaceSearchType.Normal:
                    pattern = System.Text.RegularExpressions.Regex.Escape(currentSearchText);
                    break;
                case FindReplaceSearchType.RegularExpression:
                    pattern = currentSearchText;
                    break;
                case FindReplaceSearchType.Wildcard:
                    // Wildcards become regex after escaping, with ? mapped to one character and *
                    // to any run of characters, and the result is anchored to the whole line:
                    // "a*c" becomes "^a.*c$", which matches the line "abc" but not "xabc".
                    pattern = "^" + System.Text.RegularExpressions.Regex.Escape(currentSearchText).Replace("\\?", ".").Replace("\\*", ".*") + "$";
                    break;
            }

            if (currentMatchWholeWord)
            {
                // Whole word requires no word character directly before or after the match.
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";
            }

            // Match scans only the single line it is given, so results never span two lines, and
            // Match.Index is relative to that line.
            return System.Text.RegularExpressions.Regex.Match(text, pattern, currentMatchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
