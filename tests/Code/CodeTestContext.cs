using System;
using System.IO;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Code.Statements.Standard;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Tests.Code
{
    /// <summary>
    /// The statement registry as App.xaml.cs builds it (standard statements and resources), with
    /// helpers that put statements into the Run state of a new sequence.
    /// </summary>
    internal sealed class CodeTestContext
    {
        public readonly ILogService Log = new LogService();
        public readonly ILanguageService Language;
        public readonly StatementRegistry Registry;
        public readonly GplSequence Sequence;

        public CodeTestContext()
        {
            Language = new LanguageService(Log);
            LanguageUtils.LoadEmbeddedLanguageFile(Language, typeof(StatementRegistry).Assembly, "Ralvenia.Common.Code", "DefaultLanguageKeys.xml");
            // Installed library files are read from the install folder; a test folder holds them.
            InstalledFileResource.SetResolver(new FolderResolver());
            Registry = new StatementRegistry(Language, Log);
            StandardStatementUtils.Initialize(Registry);
            Sequence = new GplSequence(Language, Log) { Name = "Pick" };
        }

        /// <summary>
        /// A new sequence holds Initialize, Run and Error.
        /// </summary>
        public ISequenceState Run => Sequence.States[1];

        public StatementInstance Add(string identifier, ISequenceState state = null)
        {
            var instance = Registry.CreateStatement(identifier);
            (state ?? Run).AddStatement(instance);
            return instance;
        }

        public GplLocationLink Location(string name) => new GplLocationLink(Language, Log) { Name = name };

        public GplProfileLink Profile(string name) => new GplProfileLink(Language, Log) { Name = name };

        /// <summary>
        /// A condition "variable &gt; number".
        /// </summary>
        public ConditionalCollection Condition(string variable, double number)
        {
            return Condition(new ConditionalItemNumericVariable(Language, Log) { VariableName = variable }, ConditionalComparison.GreaterThan, number);
        }

        /// <summary>
        /// A new collection holds one default expression, which is set to "item comparison number".
        /// </summary>
        public ConditionalCollection Condition(ConditionalItemBase item, ConditionalComparison comparison, double number)
        {
            var collection = new ConditionalCollection(Language, Log);
            var expression = collection.Expressions.Single();
            expression.Item1 = item;
            expression.Comparison = comparison;
            expression.Item2 = new ConditionalItemNumber(Language, Log) { Number = number };
            return collection;
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ralvenia-code-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private sealed class FolderResolver : IInstalledFileResourceResolver
        {
            public void ReadResource(string defaultResourceName, out byte[] contents, out string resourceName)
            {
                contents = new byte[0];
                resourceName = Path.GetFileName(defaultResourceName.Replace('\\', '/'));
            }
        }
    }
}
