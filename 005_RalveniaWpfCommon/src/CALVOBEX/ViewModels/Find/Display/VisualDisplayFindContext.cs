/*
 * Searches the project data links of visual display files and returns one result for each link
 * whose data name the supplied match function accepts. Callers first fill a list of project and
 * file pairs through AddProjects, AddProject or AddProjectFile. FindAll then scans every pair in
 * list order, while FindNext resumes from a given pair and link position. Both go through
 * FindInFile, which skips other file kinds, refreshes an invalid project cache, and reads links
 * between ReferenceFile and DereferenceFile on the data manager. Matching is left to the
 * performFind callback, so this class holds no search settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Display
{
    /// <summary>
    /// Find and replace context for visual displays
    /// </summary>
    internal class VisualDisplayFindContext
    {
        private readonly ILanguageService languageService;
        private readonly ProjectManager projectManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        /// <summary>
        /// Returns a Match for a file and a candidate data name; a null result and an unsuccessful
        /// match both count as no hit.
        /// </summary>
        private readonly Func<GplFile, string, Match> performFind;
        /// <summary>
        /// Pairs in the order they were added. This order is the search order for FindAll and
        /// FindNext, and a pair added twice is searched twice.
        /// </summary>
        private readonly List<Tuple<GplProject, GplFile>> searchSet;
        /// <summary>
        /// Created once per context and handed to every result it builds.
        /// </summary>
        private readonly GplFindResultValidator validator;

        public VisualDisplayFindContext(ILanguageService languageService, ProjectManager projectManager, VisualDisplayDataManager visualDisplayDataManager, Func<GplFile, string, Match> performFind)
        {
            this.languageService = languageService;
            this.searchSet = new List<Tuple<GplProject, GplFile>>();
            this.projectManager = projectManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.performFind = performFind;
            this.validator = new GplFindResultValidator(projectManager);
        }

        public void AddProjects(GplProject[] projects)
        {
            foreach (var project in projects)
                AddProject(project);
        }

        public void AddProject(GplProject project)
        {
            foreach (var file in project.Files)
                searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        public void AddProjectFile(GplProject project, GplFile file)
        {
            searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        public VisualDisplayFindResult[] FindAll()
        {
            var results = new List<VisualDisplayFindResult>();

            foreach (var kvp in searchSet)
            {
                var project = kvp.Item1;
                var file = kvp.Item2;

                var findResultsInFile = FindInFile(project, file);

                results.AddRange(findResultsInFile);
            }

            return results.ToArray();
        }

        public VisualDisplayFindResult FindNext(GplProject startingProject, GplFile startingFile, int lineNumber)
        {
            var setIndex = 0;

            // Finds the starting pair by reference equality on both items. When it is absent, the
            // search begins at the first pair and skips no links.
            var startingSetItem = searchSet.FirstOrDefault(ss => ss.Item1 == startingProject && ss.Item2 == startingFile);
            if (startingSetItem != null)
                setIndex = searchSet.IndexOf(startingSetItem);
            else
                lineNumber = -1;

            VisualDisplayFindResult findResult = null;
            // Only pairs from the start onward are searched, with no wrap-around, so null comes
            // back when nothing follows the start. For example, starting at the third pair with
            // lineNumber 2 skips links 1 and 2 of that file and returns link 3 if it matches.
            for (var i = setIndex; i < searchSet.Count; i++)
            {
                var kvp = searchSet[i];
                var project = kvp.Item1;
                var file = kvp.Item2;

                var findResultsInFile = FindInFile(project, file);
                foreach (var result in findResultsInFile)
                {
                    // Skip find results up to and including the given line
                    if (result.LineNumber <= lineNumber)
                        continue;

                    findResult = result;
                    break;
                }

                if (findResult != null)
                    break;

                // Every later file is searched from its first link.
                lineNumber = -1;
            }

            return findResult;
        }

        private VisualDisplayFindResult[] FindInFile(GplProject project, GplFile file)
        {
            // A file of another kind yields nothing, and neither the cache nor the data manager is
            // touched.
            if (file.Kind != GplFileType.VisualDisplay)
                return new VisualDisplayFindResult[0];

            if (!project.IsCacheValid)
                this.projectManager.UpdateCache(project, 20000);

            // The file is referenced before its links are read and dereferenced just before
            // returning, so the data manager holds it only for this search.
            visualDisplayDataManager.ReferenceFile(project, file);
            var results = new List<VisualDisplayFindResult>();

            var projectLinkses = this.visualDisplayDataManager.GetProjectLinks(project, file);
            if (projectLinkses.Any())
            {
                for (var i = 0; i < projectLinkses.Length; i++)
                {
                    var link = projectLinkses[i];

                    // A link kind not handled below leaves both names empty, and the empty data
                    // name is still passed to the match function.
                    string dataName = string.Empty;
                    string typeName = string.Empty;

                    switch (link)
                    {
                        case VisualProjectDataLinkFrame frame:
                            dataName = frame.ProjectDataName;
                            typeName = "CALVOBEX_TypeName_VisualProjectDataLinkFrame";
                            break;

                        case VisualProjectDataLinkLocation location:
                            dataName = location.ProjectDataName;
                            typeName = "CALVOBEX_TypeName_VisualProjectDataLinkLocation";
                            break;

                        case VisualProjectDataLinkTrajectory trajectory:
                            // Builds a comma-separated list with the profile name first, then each
                            // project data name. For example, profile P with names A and B gives
                            // "P, A, B", and with no profile it gives "A, B".
                            if (!string.IsNullOrEmpty(trajectory.ProfileDataName))
                                dataName += trajectory.ProfileDataName;

                            foreach (var dn in trajectory.ProjectDataNames)
                            {
                                if (!string.IsNullOrEmpty(dataName))
                                    dataName += ", ";

                                dataName += dn;
                            }

                            typeName = "CALVOBEX_TypeName_VisualProjectDataLinkTrajectory";
                            break;
                    }

                    var findMatch = performFind.Invoke(file, dataName);
                    if (findMatch?.Success == true)
                    {
                        // The line number is the 1-based position of the link in the array, so the
                        // third link reports 3, and FindNext compares against this value. The type
                        // name is a language key and is translated here.
                        var result = new VisualDisplayFindResult(languageService, validator, project, file, dataName, languageService.GetLanguageText(typeName), link.Identifier, i + 1);
                        results.Add(result);
                    }
                }
            }

            visualDisplayDataManager.DereferenceFile(project, file);

            return results.ToArray();
        }
    }
}
