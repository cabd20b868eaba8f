using System;
using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.DefaultProject
{
    /// <summary>
    /// Writes the starter files of new projects and project files. A GPL project starts with a Main
    /// module holding an empty MyMain; a sequence project starts with a Main sequence and the module
    /// generated from it. Variable, sequence and visual display files are made as the application
    /// samples make them.
    /// </summary>
    public class CALVOBEXDefaultProjectGenerator : IGDSDefaultProjectGenerator
    {
        private const string MainName = "Main";
        private const string MainSubName = "MyMain";
        private readonly IGplNameService gplNameService;
        private readonly ApplicationSampleProjectFileGenerator fileGenerator;

        public DefaultProjectType ProjectMode { get; set; }

        public CALVOBEXDefaultProjectGenerator(ILanguageService languageService, ILogService logService,
            IGplNameService gplNameService, IStatementRegistry statementRegistry, IKinematicService kinematicService)
        {
            this.gplNameService = gplNameService;
            this.fileGenerator = new ApplicationSampleProjectFileGenerator(languageService, logService, gplNameService, statementRegistry, kinematicService);
        }

        public void GenerateProjectFiles(string projectName, string directory)
        {
            // An existing directory is reused, and files of the same names in it are overwritten.
            Directory.CreateDirectory(directory);

            var sources = new List<string>();
            string start;
            if (ProjectMode == DefaultProjectType.SequenceProject)
            {
                // The generator can produce several files, the sequence and the module made from
                // it; all are copied under their own names and listed as sources.
                fileGenerator.GenerateFile(MainName + ".flow", GplFileType.Sequence, out string[] files);
                foreach (string file in files)
                {
                    File.Copy(file, Path.Combine(directory, Path.GetFileName(file)), true);
                    sources.Add(Path.GetFileName(file));
                }
                // A sequence project starts at the name service's form of "Main", not at a Sub.
                start = gplNameService.ParseName(MainName);
            }
            else
            {
                File.WriteAllText(Path.Combine(directory, MainName + ".gpl"), GetModuleText(MainName, MainSubName));
                sources.Add(MainName + ".gpl");
                // A GPL project starts in the MyMain Sub of the Main module.
                start = MainSubName;
            }

            // The manifest holds the name, then the start, then one ProjectSource line per file.
            var lines = new List<string>
            {
                "ProjectName = \"" + projectName + "\"",
                "ProjectStart = \"" + start + "\""
            };
            sources.ForEach(s => lines.Add("ProjectSource = \"" + s + "\""));
            File.WriteAllLines(Path.Combine(directory, GplProject.ManifestName), lines);
        }

        public string[] GenerateDefaultProjectFiles(GplFileType kind, GplProject project, string fileName)
        {
            if (kind == GplFileType.Code)
            {
                // A new code file goes to the temp folder, and only its path is returned.
                string path = Path.Combine(FileUtils.GetTempFolderPath(), fileName);
                // The module is named after the file through the name service and holds no Sub.
                File.WriteAllText(path, GetModuleText(gplNameService.ParseName(Path.GetFileNameWithoutExtension(fileName)), null));
                return new[] { path };
            }

            fileGenerator.GenerateFile(fileName, kind, out string[] destinationFiles);
            return destinationFiles;
        }

        public string GenerateDefaultResourceFile()
        {
            return GetModuleText("Resource", null);
        }

        /// <summary>A module, with an empty public Sub when a Sub name is given.</summary>
        private static string GetModuleText(string moduleName, string subName)
        {
            var lines = new List<string> { "Module " + moduleName, "" };
            if (subName != null)
            {
                lines.Add("    Public Sub " + subName + "()");
                lines.Add("");
                lines.Add("    End Sub");
                lines.Add("");
            }
            lines.Add("End Module");
            // With a Sub name this gives seven lines: "Module Main", "", "    Public Sub
            // MyMain()", "", "    End Sub", "", "End Module".
            return string.Join(Environment.NewLine, lines);
        }
    }
}
