/*
 * Runs a text search over an ordered list of (project, file) pairs, using a match function
 * supplied by the caller. Callers first add projects or single files, which fixes the search
 * order, and then call FindAll or FindNext. Both of these go through FindInFile. FindInFile
 * refreshes a stale project cache, takes the file's lines from memory or from the cache folder,
 * and turns each regex match into a result that carries a file-wide offset and a one-based line
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class FindContext
    {
        private readonly ILanguageService languageService;
        private readonly ProjectManager projectManager;
        private readonly Func<GplFile, string, Match> performFind;
        /// <summary>
        /// Search order is the order of the Add calls, and duplicate pairs are kept, so a file
        /// added twice is searched twice.
        /// </summary>
        private readonly List<Tuple<GplProject, GplFile>> searchSet;

        public FindContext(ILanguageService languageService, ProjectManager projectManager, Func<GplFile, string, Match> performFind)
        {
            this.languageService = languageService;

            this.searchSet = new List<Tuple<GplProject, GplFile>>();
            this.projectManager = projectManager;
            this.performFind = performFind;
        }

        public void AddProjects(GplProject[] projects)
        {
            foreach (var project in projects)
            {
                AddProject(project);
            }
        }

        public void AddProject(GplProject project)
        {
            foreach (var file in project.Files)
            {
                this.searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
            }
        }

        public void AddProjectFile(GplProject project, GplFile file)
        {
            this.searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        public FindResult[] FindAll()
        {
            var results = new List<FindResult>();
            foreach (var searchSet in this.searchSet)
            {
                var project = searchSet.Item1;
                var file = searchSet.Item2;
                var fileResults = FindInFile(project, file);
                results.AddRange(fileResults);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Searches from the starting pair onward and wraps around, visiting each pair once; e.g.
        /// with three pairs and the start at index 1, the visit order is 1, 2, 0. Only the first
        /// file visited is filtered by startingOffset. If nothing lies beyond it, the first match
        /// collected, which is the first match in the starting file, is returned instead. With no
        /// pairs, the result is null.
        /// </summary>
        public FindResult FindNext(GplProject startingProject, GplFile startingFile, int startingOffset)
        {
            var startIndex = 0;
            var currentOffset = startingOffset;
            var searchSet = this.searchSet.FirstOrDefault(ss => ss.Item1 == startingProject && ss.Item2 == startingFile);
            if (searchSet != null)
            {
                startIndex = this.searchSet.IndexOf(searchSet);
            }
            else
            {
                // If we don't know where we are starting from, we can't worry about an offset to worry about, so just set it to -1 so the first element matches
                currentOffset = -1;
            }

            FindResult result = null;
            var results = new List<FindResult>();
            for (var i = 0; i < this.searchSet.Count; i++)
            {
                // We always start at the index, but loop indices using the modulo operator to wrap around to check files in case
                // none of the offsets allow for a match
                var searchIndex = (i + startIndex) % this.searchSet.Count;
                searchSet = this.searchSet[searchIndex];
                var fileResults = FindInFile(searchSet.Item1, searchSet.Item2);
                foreach (FindResult fileResult in fileResults)
                {
                    // The comparison is strict, so a match that starts exactly at startingOffset
                    // is skipped and the next one is taken.
                    if (fileResult.StartOffset > currentOffset)
                    {
                        result = fileResult;
                        break;
                    }
                }

                results.AddRange(fileResults);
                if (result != null)
                {
                    break;
                }

                // Files after the first are searched from their start, so any match in them
                // qualifies.
                currentOffset = -1;
            }

            if (result == null)
            {
                // If we didn't find a result, then return whatever result is in the file.  This can be used for operations like replace all
                result = results.FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Offsets count each line's length plus one separator character. With lines "ab" and "cd",
        /// a match at index 0 of "cd" gets offset 3 and line number 2.
        /// </summary>
        private FindResult[] FindInFile(GplProject project, GplFile file)
        {
            var fileResults = new List<FindResult>();
            if (!project.IsCacheValid)
            {
                this.projectManager.UpdateCache(project, 20000);
            }

            var lines = file.WorkingLines;
            if (lines.Length == 0)
            {
                // A file with no working lines is read from its copy under the project's cache
                // path, which the cache update above keeps current.
                lines = System.IO.File.ReadAllLines(Path.Combine(project.CachePath, file.Name));
            }

            var offset = 0;
            for (var index = 0; index < lines.Length; ++index)
            {
                var text = lines[index];
                var result = this.performFind(file, text);
                // A null match, as the match function returns for files it skips, ends the loop at
                // once, just like a failed match.
                while (result?.Success == true)
                {
                    var startOffset = offset + result.Index;
                    var textLength = result.Length;

                    var fileResult = new FindResult(languageService, project, file, text, startOffset, textLength, index + 1);
                    fileResults.Add(fileResult);
                    result = result.NextMatch();
                }

                offset += text.Length + 1;
            }

            return fileResults.ToArray();
        }
    }
}
