/*
 * Holds one sequence search hit: the owning state's name and index, the 1-based instruction number
 * as LineNumber, and an argument identifier for argument hits, alongside the project and file kept
 * by the base class.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence
{
    public class SequenceFindResult : GplFindResultBase
    {
        public int Length
        {
            get; private set;
        }

        public int LineNumber
        {
            get; private set;
        }

        public override string LineText
        {
            // Get-only, so the constructor fixes it.
            get;
        }

        public string StateName
        {
            get;
            private set;
        }

        public int StateIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// The sequence search sets this only for hits on input arguments.
        /// </summary>
        public string ArgumentIdentifier
        {
            get; set;
        }

        public SequenceFindResult(
            ILanguageService languageService,
            GplFindResultValidator gplFindResultValidator,
            GplProject project,
            GplFile file,
            string lineText,
            string stateName,
            int stateIndex,
            int lineNumber,
            bool canChange)
            : base(languageService, gplFindResultValidator, project, file, canChange)
        {
            // Prefixed with the state name, so state "Init" and line "Move X" give "[Init] Move
            // X".
            this.LineText = "[" + stateName + "] " + lineText;
            this.StateName = stateName;
            this.StateIndex = stateIndex;
            this.LineNumber = lineNumber;
        }
    }
}
