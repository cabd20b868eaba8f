/*
 * Base for managers that holds enabled and paused flags set through UpdateValue, a log source
 * named after the manager, a translation helper and a background executor for queued work. Public
 * Enable, Disable, Pause and Resume check the current flags and then call the matching virtual
 * On... hook, so subclasses put their work in the hooks. Errors from synchronous Invoke calls and
 * from background work both reach OnErrorDetected, which raises ErrorDetected. Disable waits on
 * the executor before running OnDisable, so earlier background work gets a bounded chance to
 * finish first.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Managers
{
    public class ManagerBase : NotifierBase
    {
        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogSource logSource;
        /// <summary>
        /// Runs actions passed to BeginInvoke; its start, completion and error callbacks are wired
        /// in the constructor.
        /// </summary>
        private readonly BackgroundExecutor backgroundExecutor;
        private bool isEnabled;
        private bool canPause;
        private bool isPaused;

        #endregion

        #region Events

        /// <summary>
        /// Raised through OnErrorDetected with the exception from a failed Invoke call or from
        /// failed background work.
        /// </summary>
        public event Action<Exception> ErrorDetected;

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            protected set
            {
                this.UpdateValue(value, ref this.isEnabled, "IsEnabled");
            }
        }

        public bool CanPause
        {
            get
            {
                return this.canPause;
            }
            protected set
            {
                this.UpdateValue(value, ref this.canPause, "CanPause");
            }
        }

        public bool IsPaused
        {
            get
            {
                return this.isPaused;
            }
            protected set
            {
                this.UpdateValue(value, ref this.isPaused, "IsPaused");
            }
        }

        public string ManagerName { get; private set; }
        /// <summary>
        /// Reads the executor on each call and has no backing field, so its change notifications
        /// come only from the ExecutionStarted and ExecutionCompleted callbacks.
        /// </summary>
        public bool IsBackgroundExecuting { get { return this.backgroundExecutor.IsRunning; } }

        #endregion

        #region Constructor

        protected ManagerBase(ILanguageService languageService, ILogService logService, string managerName, bool enableQueue = false)
        {
            this.IsEnabled = false;
            this.ManagerName = managerName;
            this.languageService = languageService;
            // ManagerName must be assigned before this line, because the log source is looked up
            // by that name.
            this.logSource = logService.GetLogSource(this.ManagerName);

            this.backgroundExecutor = new BackgroundExecutor(logService);
            this.backgroundExecutor.EnableQueue = enableQueue;
            // Both callbacks raise the same property name, so bound views re-read
            // IsBackgroundExecuting at the start and at the end of each background run.
            this.backgroundExecutor.ExecutionStarted = () => this.OnPropertyChanged("IsBackgroundExecuting");
            this.backgroundExecutor.ExecutionCompleted = () => this.OnPropertyChanged("IsBackgroundExecuting");
            // Background failures take the same route to OnErrorDetected as failures in Invoke,
            // but LogException is not called on this route.
            this.backgroundExecutor.ErrorDetected = (ex) => this.OnErrorDetected(ex);

            this.CanPause = false;
        }

        #endregion

        #region Protected Methods

        protected string Translate(string languageKey)
        {
            return this.languageService.GetLanguageText(languageKey);
        }

        protected string TranslateEnumeration<T>(T value) where T : Enum
        {
            return this.languageService.GetLanguageText<T>(value);
        }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            this.OnInitialize();
        }

        public void Enable()
        {
            if (!this.IsEnabled)
            {
                this.IsEnabled = true;
                // The flag is set before OnEnable runs, so a hook that reads IsEnabled already
                // sees true. Calling Enable again while enabled does nothing.
                this.OnEnable();
                this.OnPropertyChanged("IsEnabled");
            }
        }

        public void Disable()
        {
            if (this.IsEnabled)
            {
                this.IsEnabled = false;
                // Disabling also clears the paused state, but OnResumed is not called for it.
                this.IsPaused = false;
                // Waits on the executor with a limit of 1000 before calling OnDisable. Teardown in
                // the hook then runs after the current background work, unless that limit passes
                // first.
                this.backgroundExecutor.Join(1000);
                this.OnDisable();
                this.OnPropertyChanged("IsEnabled");
            }
        }

        public void Pause()
        {
            // This check comes first, so Pause throws whenever CanPause is false, even if the
            // manager is already paused. The constructor sets CanPause to false, so a subclass
            // must set it to true to allow pausing.
            if (!this.CanPause)
                throw new InvalidOperationException();

            if (!this.IsPaused)
            {
                this.IsPaused = true;
                this.OnPaused();
            }
        }

        public void Resume()
        {
            // Resume checks neither CanPause nor IsEnabled; it acts only when the manager is
            // currently paused.
            if (this.IsPaused)
            {
                this.IsPaused = false;
                this.OnResumed();
            }
        }

        #endregion

        #region LifeCycle

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnPaused()
        {
        }

        protected virtual void OnResumed()
        {
        }

        #endregion

        #region Logging and Exception Handling

        protected void Invoke(Action action)
        {
            try
            {
                // Exceptions are logged and reported but not rethrown, so the caller carries on as
                // if the action had returned.
                action.Invoke();
            }
            catch (Exception ex)
            {
                this.LogException(ex);

                this.OnErrorDetected(ex);
            }
        }

        protected void BeginInvoke(Action action)
        {
            // Returns at once. Any failure in the action goes to OnErrorDetected through the
            // callback set in the constructor, not back to the caller.
            this.backgroundExecutor.BeginInvoke(action);
        }

        protected void LogException(Exception ex)
        {
            this.logSource.Log(ex, "");
        }

        protected virtual void OnErrorDetected(Exception ex)
        {
            ErrorDetected?.Invoke(ex);
        }

        #endregion
    }
}
