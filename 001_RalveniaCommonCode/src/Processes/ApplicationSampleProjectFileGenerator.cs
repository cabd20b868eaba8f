/*
 * Creates a blank project file of one kind (variables, sequence or visual display) in the
 * temporary folder and reports every path it wrote. GenerateFile picks the content by GplFileType
 * and gets a cleared path under FileUtils.GetTempFolderPath from GetDestinationProjectFile. It
 * then writes the text and collects the path. For a sequence it also runs GplSequenceGenerator on
 * the new sequence, which adds a code file in the same folder. The injected services are only
 * handed to the objects being built: language and log services to GplSequence, name service and
 * statement registry to the generator, and kinematic service to VisualDisplay.
 */
using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes
{
    public class ApplicationSampleProjectFileGenerator : IApplicationSampleProjectFileGenerator
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGplNameService gplNameService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IKinematicService kinematicService;

        public ApplicationSampleProjectFileGenerator(ILanguageService languageService, ILogService logService,
            IGplNameService gplNameService, IStatementRegistry statementRegistry,
            IKinematicService kinematicService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.gplNameService = gplNameService;
            this.statementRegistry = statementRegistry;
            this.kinematicService = kinematicService;
        }
        
        /// <summary>
        /// For type Sequence and a fileName "x" with some extension, the sequence is named "x" and
        /// written to the temp folder, and the generator's code file is joined to that same folder,
        /// so two paths come back. A type with no case here leaves destinationFiles as an empty
        /// array, not null.
        /// </summary>
        public void GenerateFile(string fileName, GplFileType type, out string[] destinationFiles)
        {
            var files = new List<string>();
            switch (type)
            {
                case GplFileType.Variables:
                    // The variables file takes its name from fileName without the extension and
                    // starts with no entries, since it gets an empty GplProjectData array.
                    var content = ProjectVariableWriter.ToString(Path.GetFileNameWithoutExtension(fileName), new GplProjectData[0]);
                    var destinationPath = GetDestinationProjectFile(fileName);
                   
                    FileUtils.WriteAllText(destinationPath, content);
                    
                    files.Add(destinationPath);
                    break;
                case GplFileType.Sequence:
                    var sequence = new GplSequence(languageService, logService)
                    {
                        Name = Path.GetFileNameWithoutExtension(fileName)
                    };
                    
                    // The returned string is what gets written; the in-memory sequence object is
                    // reused by the generator below.
                    var sequenceContent = sequence.Save("");
                    var destinationSequencePath = GetDestinationProjectFile(fileName);
                   
                    FileUtils.WriteAllText(destinationSequencePath, sequenceContent);
                    
                    // The code file must sit beside the sequence file, so its directory comes from
                    // the sequence's destination path.
                    var directory = Path.GetDirectoryName(destinationSequencePath);
                    var sequenceGenerator = new GplSequenceGenerator(gplNameService, statementRegistry);

                    // codeFileName comes back as a bare name and is joined to directory below to
                    // form the reported path.
                    sequenceGenerator.GenerateToFile(sequence, directory, out var codeFileName);

                    var codeFilePath = Path.Combine(directory, codeFileName);
                    
                    // The sequence path is added before the code path, so the output array keeps
                    // that order.
                    files.Add(destinationSequencePath);
                    files.Add(codeFilePath);
                    break;
                case GplFileType.VisualDisplay:
                    // The content is a VisualDisplay built from the kinematic service alone,
                    // serialized with no further setup.
                    var visual = VisualDisplay.Serialize(new VisualDisplay(kinematicService));
                    var destinationVisualPath = GetDestinationProjectFile(fileName);
                    
                    FileUtils.WriteAllText(destinationVisualPath, visual);
                    
                    files.Add(destinationVisualPath);
                    break;
            }

            destinationFiles = files.ToArray();
        }

        /// <summary>
        /// Joins the given name to the temp folder and calls FileUtils.DeleteFile on that path
        /// before returning it, so each write starts from a cleared location.
        /// </summary>
        private string GetDestinationProjectFile(string name)
        {
            var path = Path.Combine(FileUtils.GetTempFolderPath(), name);
            
            FileUtils.DeleteFile(path);

            return path;
        }
    }
}
