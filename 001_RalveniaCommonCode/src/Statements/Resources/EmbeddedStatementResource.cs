/*
 * A statement resource whose data comes from a text file embedded in the executing assembly. The
 * constructor sets the translated name, identifier, author and mode, then loads the bytes.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.IO;
using System.Reflection;
using static Ralvenia.Common.Core.Util.StringUtils;
using static Ralvenia.Common.Core.Util.ResourceUtils;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class EmbeddedStatementResource : StatementResource
    {
        public EmbeddedStatementResource(ILanguageService languageService, ILogService logService, string nameKey, Guid identifier, ResourceMode mode)
            : base(languageService, logService)
        {
            Name = Translate(nameKey);
            Identifier = identifier;
            Author = "Contoso Robotics";
            Mode = mode;

            // The manifest resource name is the runtime type's full name plus ".txt", so each
            // subclass must embed a file named after itself.
            var resourceName = GetType().FullName + ".txt";
            InitializeResource(resourceName);
        }

        private void InitializeResource(string resourceName)
        {
            // The embedded resource is extracted to a file, the bytes are read into Data, and the
            // file is deleted again.
            var file = ResourceUtils.ExtractResource(Assembly.GetExecutingAssembly(), resourceName);
            Data = File.ReadAllBytes(file);
            FileUtils.DeleteFile(file);
        }
    }
}
