/*
 * A statement resource loaded from a file installed alongside the program. One static resolver
 * reads the bytes and reports the file name actually used. It is created on first use as the
 * default folder-based resolver unless SetResolver replaced it. The resource also records the two
 * names it may be stored under: the given one and its .gpp counterpart.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;
using System.IO;
using static Ralvenia.Common.Core.Util.ResourceUtils;
using static Ralvenia.Common.Core.Util.StringUtils;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class InstalledFileResource : StatementResource
    {
        /// <summary>
        /// Shared by every instance, so calling SetResolver before construction changes where all
        /// later resources are read from. Setting it to null makes the next GetResolver create the
        /// default resolver again.
        /// </summary>
        private static IInstalledFileResourceResolver resourceFolderResolver;

        public static IInstalledFileResourceResolver GetResolver()
        {
            if (resourceFolderResolver == null)
            {
                resourceFolderResolver = new DefaultInstalledFileResourceResolver();
            }
            return resourceFolderResolver;
        }
        public static void SetResolver(IInstalledFileResourceResolver resolver)
        {
            resourceFolderResolver = resolver;
        }

        public InstalledFileResource(ILanguageService languageService, ILogService logService, string nameKey, Guid identifier, ResourceMode mode, string filePath)
            : base(languageService, logService)
        {
            Name = Translate(nameKey);
            Identifier = identifier;
            Author = "Contoso Robotics";
            Mode = mode;

            InitializeResource(filePath);
        }

        public string[] ExpectedResourceNames { get; private set; }

        private void InitializeResource(string filePath)
        {
            GetResolver().ReadResource(filePath, out var data, out string fileName);
            Data = data;
            FileName = fileName;

            // ExpectedResourceNames holds the plain file names of the given path and of the same
            // path with a .gpp extension, whichever of the two the resolver actually read.
            string gppFile = Path.ChangeExtension(filePath, ".gpp");
            ExpectedResourceNames = new string[2] {
                GetFileName(filePath),
                GetFileName(gppFile)
            };
        }
        /// <summary>
        /// Keeps the text after the last "/", or after the last "\\" when there is no "/". For
        /// "res/a.txt" this gives "a.txt", and a path with no separator is returned unchanged.
        /// </summary>
        private string GetFileName(string filePath)
        {
            int index = filePath.LastIndexOf("/");
            if (index < 0)
            {
                index = filePath.LastIndexOf("\\");
            }
            if (index > 0)
            {
                filePath = filePath.Substring(index + 1);
            }
            return filePath;
        }
    }
}
