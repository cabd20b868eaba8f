/*
 * Input argument constraint for vision tools. It filters the vision tool instances offered for a
 * statement instance using a vision engine client, and validates the statement instance against
 * that client with language and log services.
 */
using System.Collections.Generic;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Common.Code.Statements.Instances;

using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Code.Statements.Resources;

namespace Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints
{
	public interface IInputArgumentVisionToolProcessConstraint : IInputArgumentConstraint
    {
        IEnumerable<VisionToolInstance> Filter(StatementInstance statementInstance, IVisionEngineClientService visionEngineClientService);

        void Validate(ILanguageService languageService, ILogService logService, StatementInstance statementInstance, IVisionEngineClientService visionEngineClientService);
    }
}
