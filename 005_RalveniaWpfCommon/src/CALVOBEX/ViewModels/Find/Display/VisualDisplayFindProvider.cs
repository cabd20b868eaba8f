/*
 * Plugs visual display searching into the shared find and replace flow by building a fresh
 * VisualDisplayFindContext for each request. BuildFindContext fills the context with project and
 * file pairs chosen by the settings scope. It also wires in PerformFindInline, which turns the
 * settings into a regular expression and tests one link data name. FindAll and FindNext return
 * early on empty find text, and FindNext also needs a current position to resume from.
 * SortForReplace hands results back in their given order.
 */
using System;
using System.Text.RegularExpressions;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Display
{
    /// <summary>
    /// Find and replace provider for visual display files
    /// </summary>
    public class VisualDisplayFindProvider : GplFindProviderBase
    {
        private readonly VisualDisplayDataManager visualDisplayDataManager;

        public VisualDisplayFindProvider(ILanguageService languageService, ProjectManager projectManager, VisualDisplayDataManager visualDisplayDataManager, Func<GplProject> getSelectedProject = null, Func<GplFile> getFocusedFile = null) : base(languageService, projectManager, getSelectedProject, getFocusedFile)
        {
            this.visualDisplayDataManager = visualDisplayDataManager;
        }

        public override bool IsActive()
        {
            // Active when nothing is focused or when the focused file is a visual display.
            var position = CurrentPosition;
            return position == null || position.File?.Kind == GplFileType.VisualDisplay;
        }

        public override FindResultBase[] FindAll(FindReplaceSettings settings)
        {
            // Empty find text yields no results; an escaped empty pattern would otherwise match
            // every link.
            if (string.IsNullOrEmpty(settings.FindText))
                return new FindResultBase[0];

            var context = BuildFindContext(settings);
            var results = context.FindAll();

            return results;
        }

        public override FindResultBase FindNext(FindReplaceSettings settings)
        {
            if (string.IsNullOrEmpty(settings.FindText))
                return null;

            var position = CurrentPosition;

            if (position == null)
                return null;

            var context = BuildFindContext(settings);

            // The context skips every result whose link position is at most this value, so the
            // search resumes past it.
            return context.FindNext(position.Project, position.File, position.LineNumber + 1);
        }

        public override FindResultBase[] SortForReplace(FindResultBase[] results)
        {
            return results;
        }

        private VisualDisplayFindContext BuildFindContext(FindReplaceSettings settings)
        {
            // Find all occurences in visual display files
            var context = new VisualDisplayFindContext(LanguageService, ProjectManager, this.visualDisplayDataManager, ((file, text) => PerformFindInline(settings, file, text)));

            // The scope decides which pairs are searched. All adds flash, then PC, then memory
            // projects, which sets the result order, and a scope not listed leaves the set empty
            // so nothing is found.
            switch (settings.Scope)
            {
                // Find all
                case FindReplaceScope.All:
                    context.AddProjects(ProjectManager.FlashProjects);
                    context.AddProjects(ProjectManager.PCProjects);
                    context.AddProjects(ProjectManager.MemoryProjects);
                    break;

                // Find in local only
                case FindReplaceScope.Local:
                    context.AddProjects(ProjectManager.PCProjects);
                    break;

                // Find in flash projects
                case FindReplaceScope.Flash:
                    context.AddProjects(ProjectManager.FlashProjects);
                    break;

                // Find in memory projects
                case FindReplaceScope.Memory:
                    context.AddProjects(ProjectManager.MemoryProjects);
                    break;

                // Find in project
                case FindReplaceScope.SelectedProject:
                    context.AddProject(SelectedProject);
                    break;

                // Find in file
                case FindReplaceScope.SelectedDocument:
                    var project = SelectedProject;
                    var focusedFile = FocusedFile;
                    // A single pair is added even when the file is of another kind; the context
                    // then returns nothing for it.
                    context.AddProjectFile(project, focusedFile);
                    break;
            }

            return context;
        }

        private Match PerformFindInline(FindReplaceSettings settings, GplFile file, string text)
        {
            // If this is not a visual display file
            if (file.Kind != GplFileType.VisualDisplay)
                return null;

            var findText = settings.FindText;
            var matchCase = settings.MatchCase;
            var matchWholeWord = settings.MatchWholeWord;

            // Without case matching, the text is lowered and IgnoreCase is also passed. A regular
            // expression pattern is left as written.
            if (!matchCase)
            {
                if (settings.SearchType != FindReplaceSearchType.RegularExpression)
                    findText = findText.ToLower();
                text = text.ToLower();
            }

            var pattern = string.Empty;
            switch (settings.SearchType)
            {
                case FindReplaceSearchType.Normal:
                    pattern = Regex.Escape(findText);
                    break;

                case FindReplaceSearchType.RegularExpression:
                    pattern = findText;
                    break;

                case FindReplaceSearchType.Wildcard:
                    // Wildcards must match the whole text: ? becomes any one character and * any
                    // run. For example, "ab*" gives "^ab.*$", which matches "abc" but not "xabc".
                    pattern = "^" + Regex.Escape(findText).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
                    break;
            }

            // Whole-word matching requires no word character directly before or after the match.
            if (matchWholeWord)
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";

            // An invalid regular expression makes Regex.Match throw ArgumentException to the
            // caller.
            var match = Regex.Match(text, pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);

            return match;
        }
    }
}
