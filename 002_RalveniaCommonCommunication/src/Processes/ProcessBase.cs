/*
 * Base for processes: holds an IsComplete flag stored through UpdateValue with its property name,
 * an optional dispatcher that BeginInvoke uses to route work, and the dispose pattern with an
 * overridable Dispose(bool).
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes {
    public abstract class ProcessBase : PropertyNotifierBase, IDisposable {
        #region Fields

        bool isComplete;

        #endregion Fields

        #region Properties

        public abstract void Initialize();

        public bool IsComplete {
            get => isComplete;
            set => UpdateValue(value, ref isComplete, nameof(IsComplete));
        }

        public IProcessDispatcher Dispatcher { get; set; }

        #endregion Properties

        #region Constructors

        public ProcessBase(ILanguageService languageService, ILogService logService)
            : base(languageService, logService) {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// With no Dispatcher assigned, the action runs synchronously on the caller's thread before
        /// BeginInvoke returns.
        /// </summary>
        protected void BeginInvoke(Action action) {
            if (Dispatcher != null) {
                Dispatcher.Dispatch(action);
            } else {
                action();
            }
        }

        protected virtual void Dispose(bool disposing) {
        }

        public void Dispose() {
            Dispose(true);
            // Tells the runtime not to finalize this object once it has been explicitly disposed.
            GC.SuppressFinalize(this);
        }

        #endregion Methods
    }
}
