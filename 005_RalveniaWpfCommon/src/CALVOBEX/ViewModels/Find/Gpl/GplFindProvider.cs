/*
 * Plugs text searching of code files into the shared find and replace flow by building a fresh
 * GplFindContext for each request. BuildFindContext selects project and file pairs by scope and
 * wires in PerformFindInline, which turns the settings into a regular expression and matches one
 * line. FindAll and FindNext return early on empty find text, and FindNext resumes from the
 * current position's offset. SortForReplace orders results so each file is changed from its end
 * backward.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl
{
    /// <summary>
    /// Find and replace provider for Gpl files
    /// </summary>
    public class GplFindProvider : GplFindProviderBase
    {
        public GplFindProvider(ILanguageService languageService, ProjectManager projectManager, Func<GplProject> getSelectedProject = null, Func<GplFile> getFocusedFile = null) : base(languageService, projectManager, getSelectedProject, getFocusedFile)
        {
        }

        public override bool IsActive()
        {
            var position = CurrentPosition;
            // Active when nothing is focused or when the focused file is a code file.
            return position == null || (position.File?.Kind == GplFileType.Code || position.File?.Kind == GplFileType.Code);
        }

        public override FindResultBase[] FindAll(FindReplaceSettings settings)
        {
            if (string.IsNullOrEmpty(settings.FindText))
                return new FindResultBase[0];

            var context = BuildFindContext(settings);
            var results = context.FindAll();

            return results;
        }

        public override FindResultBase FindNext(FindReplaceSettings settings)
        {
            // Empty find text returns null; an escaped empty pattern would otherwise match at the
            // start of every line.
            if (string.IsNullOrEmpty(settings.FindText))
                return null;

            var context = BuildFindContext(settings);
            var position = CurrentPosition;

            if (position == null)
                return null;

            // The context returns the first match that starts strictly after this offset.
            return context.FindNext(position.Project, position.File, position.Offset);
        }

        public override FindResultBase[] SortForReplace(FindResultBase[] results)
        {
            // Groups results by file name and orders each group by descending start offset.
            // Replacing a later match first therefore leaves the offsets of earlier matches in
            // that file unchanged. Results of other types are dropped.
            var resultsByFile = results.OfType<GplFindResult>().ToArray().GroupBy(r => r.File.Name).ToDictionary(t => t.Key, t => t.ToList().OrderByDescending(d => d.StartOffset).ToArray());
            var sorted = new System.Collections.Generic.List<FindResultBase>();

            foreach (var fileResults in resultsByFile)
                sorted.AddRange(fileResults.Value);

            return sorted.Cast<FindResultBase>().ToArray();
        }

        private GplFindContext BuildFindContext(FindReplaceSettings settings)
        {
            // Find all occurences in dsl text files
            var context = new GplFindContext(LanguageService, ProjectManager, ((file, text) => PerformFindInline(settings, file, text)));

            // All adds flash, then PC, then memory projects, which fixes the search order. An
            // unlisted scope leaves the set empty.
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
                    // One pair is added regardless of file kind. For a non-code file the match
                    // function returns null, so no results come back.
                    context.AddProjectFile(project, focusedFile);
                    break;
            }

            return context;
        }

        private Match PerformFindInline(FindReplaceSettings settings, GplFile file, string text)
        {
            // If this is not a gpl text file
            if (file.Kind != GplFileType.Code && file.Kind != GplFileType.Code)
                return null;

            var findText = settings.FindText;
            var matchCase = settings.MatchCase;
            var matchWholeWord = settings.MatchWholeWord;

            if (!matchCase)
            {
                // Case-insensitive search lowers the text and matches ignoring case; a regex
                // pattern is kept as written, so escapes such as \D keep their meaning.
                if (settings.SearchType != FindReplaceSearchType.RegularExpression)
                    findText = findText.ToLower();
                text = text.ToLower();
            }

            var pattern = string.Empty;
            switch (settings.SearchType)
            {
                case FindReplaceSearchType.Normal:
                    // Normal search escapes every regex metacharacter, so "a.b" matches only that
                    // literal text.
                    pattern = Regex.Escape(findText);
                    break;

                case FindReplaceSearchType.RegularExpression:
                    pattern = findText;
                    break;

                case FindReplaceSearchType.Wildcard:
                    // Wildcards must match the whole line: ? is any one character and * any run.
                    // For example, "ab*" gives "^ab.*$".
                    pattern = "^" + Regex.Escape(findText).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
                    break;
            }

            if (matchWholeWord)
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";

            // Case-insensitive searches both lower the text and pass IgnoreCase. An invalid
            // regular expression throws ArgumentException to the caller.
            var match = Regex.Match(text, pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);

            return match;
        }
    }
}
