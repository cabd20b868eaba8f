using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Clipboard
{
    /// <summary>
    /// Holds copied statements inside the application as saved text without identifiers, so every
    /// paste loads fresh instances that get new step and output identifiers.
    /// </summary>
    public class ClipboardService : NotifierBase, IClipboardService
    {
        /// <summary>
        /// Guards statements, so a copy and a paste on different threads never see a half-replaced
        /// set.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly object lockObject = new object();
        private string[] statements = new string[0];

        public bool AnyStatements
        {
            get { lock (lockObject) { return statements.Length > 0; } }
        }

        public ClipboardService(ILanguageService languageService, ILogService logService)
        {
            this.languageService = languageService;
            this.logService = logService;
        }

        public void CopyToClipboard(IEnumerable<StatementInstance> statements)
        {
            // Saving runs before the lock is taken, so only the swap of the array is locked.
            string[] copies = statements.Select(s => s.Save(false)).ToArray();
            lock (lockObject)
            {
                this.statements = copies;
            }
            // Raised on every copy, including an empty one, which turns AnyStatements false.
            OnPropertyChanged(nameof(AnyStatements));
        }

        public StatementInstance[] GetClipboardStatements()
        {
            lock (lockObject)
            {
                // ToArray runs inside the lock, so loading finishes before another copy can swap
                // the set.
                return statements.Select(s => StatementInstance.Load(languageService, logService, s)).ToArray();
            }
        }
    }
}
