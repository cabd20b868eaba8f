/*
 * Collects, into a list supplied by the caller, the names of items read from a project's object
 * files that are of a given data type and pass the caller's test. The generic entry point wraps
 * that test in a type filter, the private overload walks the object files, and the reader loads
 * each one from the project cache. A file that fails to read yields nothing.
 */
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    public static class ProjectVariableUtils
    {
        public static void ExtractFromObjectFiles<T>(IList<string> availableObjectNames, GplProject project, Func<T, bool> additionalCheck) where T : GplProjectData
        {
            // Items that are not of type T are rejected before additionalCheck runs, so the
            // caller's test always receives a T.
            Func<GplProjectData, bool> check = d =>
            {
                var localData = d as T;
                if (localData == null)
                {
                    return false;
                }
                else
                {
                    return additionalCheck(localData);
                }
            };

            ExtractFromObjectFiles(availableObjectNames, project, check);
        }

        private static void ExtractFromObjectFiles(IList<string> availableObjectNames, GplProject project, Func<GplProjectData, bool> check)
        {
            foreach (var objFile in project.Files.Where(f => f.Kind == GplFileType.Object).ToArray())
            {
                var objFileData = ReadObjectFile(project, objFile);
                foreach (var d in objFileData)
                {
                    if (check(d))
                    {
                        // Names are appended without removing duplicates or clearing earlier
                        // entries.
                        availableObjectNames.Add(d.Name);
                    }
                }
            }
        }

        private static GplProjectData[] ReadObjectFile(GplProject project, GplFile objectFile)
        {
            var objectFilePath = Path.Combine(project.CachePath, objectFile.Name);

            GplProjectData[] projData;
            try
            {
                projData = ProjectVariableReader.FromFile(objectFilePath);
            }
            catch (Exception)
            {
                projData = new GplProjectData[] { };
            }

            return projData;
        }
    }
}
