/*
 * Searches the text lines of project files and reports each match with its absolute character
 * offset in the file. Pairs of project and file are added first. FindAll then scans them all in
 * order, or FindNext returns the first match after a given offset. FindInFile reads the editor's
 * working lines, falling back to the project's cached copy on disk. It runs the performFind
 * callback on each line and follows every further match in that line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl
{
    /// <summary>
    /// Find and replace context for gpl
    /// </summary>
    internal class GplFindContext
    {
        private readonly ILanguageService languageService;
        private readonly ProjectManager projectManager;
        private readonly Func<GplFile, string, Match> performFind;
        /// <summary>
        /// Search order for FindAll and FindNext; it follows the order in which pairs were added.
        /// </summary>
        private readonly List<Tuple<GplProject, GplFile>> searchSet;
        private readonly GplFindResultValidator validator;

        public GplFindContext(ILanguageService languageService, ProjectManager projectManager, Func<GplFile, string, Match> performFind)
        {
            this.languageService = languageService;
            this.searchSet = new List<Tuple<GplProject, GplFile>>();
            this.projectManager = projectManager;
            this.performFind = performFind;
            this.validator = new GplFindResultValidator(projectManager);
        }

        public void AddProjects(GplProject[] projects)
        {
            foreach (var project in projects)
                this.AddProject(project);
        }

        public void AddProject(GplProject project)
        {
            foreach (var file in project.Files)
                this.searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        public void AddProjectFile(GplProject project, GplFile file)
        {
            this.searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        public GplFindResult[] FindAll()
        {
            var results = new List<GplFindResult>();

            foreach (var kvp in this.searchSet)
            {
                var project = kvp.Item1;
                var file = kvp.Item2;

                var findResultsInFile = this.FindInFile(project, file);

                results.AddRange(findResultsInFile);
            }

            return results.ToArray();
        }

        public GplFindResult FindNext(GplProject startingProject, GplFile startingFile, int startingOffset)
        {
            var setIndex = 0;
            var sourceOffset = startingOffset;

            // Matching is by reference on both items. An unknown start searches from the first
            // pair at offset -1, so the first match anywhere is returned.
            var startingSetItem = this.searchSet.FirstOrDefault(ss => ss.Item1 == startingProject && ss.Item2 == startingFile);
            if (startingSetItem != null)
                setIndex = this.searchSet.IndexOf(startingSetItem);
            else
                sourceOffset = -1;

            GplFindResult findResult = null;
            for (var i = setIndex; i < this.searchSet.Count; i++)
            {
                var kvp = this.searchSet[i];
                var project = kvp.Item1;
                var file = kvp.Item2;

                var findResultsInFile = this.FindInFile(project, file);
                foreach (var result in findResultsInFile)
                {
                    // The comparison is strictly greater, so a match starting exactly at the given
                    // offset is skipped. For example, offset 10 passes over a match at 10 and
                    // returns one at 11 or later.
                    if (result.StartOffset > sourceOffset)
                    {
                        findResult = result;
                        break;
                    }
                }

                if (findResult != null)
                    break;

                // Later files are searched from their beginning, with no wrap-around, so null
                // means nothing follows the start.
                sourceOffset = -1;
            }

            return findResult;
        }

        private GplFindResult[] FindInFile(GplProject project, GplFile file)
        {
            var results = new List<GplFindResult>();

            if (!project.IsCacheValid)
                this.projectManager.UpdateCache(project, 20000);

            // Working lines are used when present. An empty array falls back to the cached file on
            // disk, which was refreshed just above if the project cache was invalid.
            var lines = file.WorkingLines;
            if (lines.Length == 0)
                lines = File.ReadAllLines(Path.Combine(project.CachePath, file.Name));

            var totalOffset = 0;

            for (var lineNumber = 0; lineNumber < lines.Length; lineNumber++)
            {
                var line = lines[lineNumber];

                // Find all occurences within the line
                var findMatch = this.performFind.Invoke(file, line);

                // NextMatch walks all further matches in the same line, so one line can give
                // several results.
                while (findMatch?.Success == true)
                {
                    var startOffset = totalOffset + findMatch.Index;
                    var length = findMatch.Length;

                    var result = new GplFindResult(this.languageService, this.validator, project, file, line, startOffset, length, lineNumber + 1);
                    results.Add(result);

                    findMatch = findMatch.NextMatch();
                }

                // Offsets count one separator character per line. For example, with lines "ab" and
                // "cd", a match at "c" gets start offset 3.
                totalOffset += line.Length + 1; //  (+1) for carriage return
            }

            return results.ToArray();
        }
    }
}
