using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Exception = System.Exception;
// ReSharper disable InconsistentNaming

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Provides the base visualizer command object for implementation
    /// </summary>
    public abstract class VisualizerCommandBase : NotifierBase, IDisposable
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ILogSource logSource;
        private string imageName;
        private bool isAvailable;

        /// <summary>
        /// Allows for handling the public execution logic of this command
        /// </summary>
        protected abstract void OnExecute();

        /// <summary>
        /// Event raised when the command has been executed
        /// </summary>
        public event EventHandler<EventArgs> CommandExecuted;

        /// <summary>
        /// Gets the visualizer context for view-port operations
        /// </summary>
        protected IVisualizerContext VisualizerContext { get; private set; }

        /// <summary>
        /// Gets the control template name for command displays
        /// </summary>
        public virtual string ControlTemplateName => "Template_VisualizerCommand_Button";

        /// <summary>
        /// Gets the image source path for this command
        /// </summary>
        public string ImageSource => $"pack://application:,,,/Ralvenia.Wpf.Common;component/Resources/Images/{ImageName}";

        /// <summary>
        /// Gets or sets the image name for this command
        /// </summary>
        public string ImageName
        {
            get { return imageName; }
            set
            {
                if (UpdateValue(value, ref imageName, nameof(ImageName)))
                {
                    OnPropertyChanged(nameof(ImageSource));
                }
            }
        }

        /// <summary>
        /// Gets the description of the command
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// Gets the short name for the command
        /// </summary>
        public string ShortName { get; protected set; }

        /// <summary>
        /// Gets or sets whether this command is available
        /// </summary>
        public bool IsAvailable
        {
            get { return isAvailable; }
            set
            {
                if (UpdateValue(value, ref isAvailable, nameof(IsAvailable)))
                {
                    // Keeps the command handle's enabled state in step with IsAvailable.
                    OnAvailabilityChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the command visibility for this command
        /// </summary>
        public VisualizerCommandScope Scope { get; set; }

        /// <summary>
        /// Gets the category of this command
        /// </summary>
        public string Category { get; protected set; }

        /// <summary>
        /// Gets the command instance for this object
        /// </summary>
        public DelegateCommand CommandHandle { get; private set; }

        /// <summary>
        /// Gets the key gesture
        /// </summary>
        public Key GestureKey { get; protected set; }

        /// <summary>
        /// Gets the key modifier
        /// </summary>
        public ModifierKeys GestureModifier { get; protected set; }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="logService">The logging service for logging output</param>
        /// <param name="languageService">The language service for translation support</param>
        /// <param name="visualizerContext">The visualizer context for rendering operations</param>
        protected VisualizerCommandBase(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
        {
            this.logService = logService;
            this.languageService = languageService;
            // The log source is named after the runtime type, so each derived command logs under
            // its own class name; a null logService throws here.
            logSource = logService.GetLogSource(GetType().Name);
            VisualizerContext = visualizerContext;
            // By default a command appears in both the toolbar and the context menu; derived
            // constructors narrow this after the base constructor runs.
            Scope = VisualizerCommandScope.Toolbar | VisualizerCommandScope.ContextMenu;
            // No keyboard shortcut unless a derived command sets one.
            GestureKey = Key.None;
            GestureModifier = ModifierKeys.None;
            // Must run before IsAvailable is set: the setter raises CanExecuteChanged on
            // CommandHandle, which would still be null.
            InitializeCommands();

            // The field starts false, so this counts as a change and calls the virtual
            // OnAvailabilityChanged before any derived constructor body has run.
            IsAvailable = true;
        }

        /// <summary>
        /// Initializes command instances for this object
        /// </summary>
        private void InitializeCommands()
        {
            // Can-execute reads IsAvailable on every query, so availability changes must go
            // through the IsAvailable setter to reach bound controls.
            CommandHandle = new DelegateCommand(Execute, () => { return IsAvailable; });
        }

        /// <summary>
        /// Executes this command
        /// </summary>
        public void Execute()
        {
            // OnExecute failures and exceptions from CommandExecuted handlers are logged, not
            // rethrown.
            try
            {
                OnExecute();
                // Raised only after OnExecute completes without throwing.
                CommandExecuted?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Notifies the command instance to check its availability
        /// </summary>
        public void CheckAvailability()
        {
            // Does nothing unless OnCheckAvailability is overridden.
            OnCheckAvailability();
        }

        /// <summary>
        /// Allows for handling command availability check logic
        /// </summary>
        protected virtual void OnCheckAvailability()
        {
        }

        /// <summary>
        /// Occurs when the command availability has changed
        /// </summary>
        protected virtual void OnAvailabilityChanged()
        {
            // Overrides should call this base, or controls bound to CommandHandle stop refreshing
            // their enabled state; it also runs during construction.
            CommandHandle.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Translates a given key for language display
        /// </summary>
        /// <param name="key">The text key to be translated</param>
        /// <returns>A string containing the translated text</returns>
        protected string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }

        /// <summary>
        /// Translates a given enumeration for language display
        /// </summary>
        /// <typeparam name="T">The enumeration type to be translated</typeparam>
        /// <param name="value">The enumeration value to translate</param>
        /// <returns>A string containing the translated text</returns>
        protected string TranslateEnumeration<T>(T value) where T : System.Enum
        {
            return languageService.GetLanguageText(value);
        }

        /// <summary>
        /// Invokes the logging service to log a given exception message
        /// </summary>
        /// <param name="ex"></param>
        protected void Log(Exception ex)
        {
            logSource.Log(ex);
        }

        /// <summary>
        /// Invokes a given action in the dispatcher thread.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        /// <param name="alwaysDispatch">
        /// Whether the action should always dispatch the action; or if false, 
        /// if the current thread is the main thread then the action will be 
        /// invoked without using the dispatcher.
        /// </param>
        protected void BeginInvoke(Action action, bool alwaysDispatch = true)
        {
            // When alwaysDispatch is true the action is always queued on the application
            // dispatcher instead of running inline.
            if (!alwaysDispatch && Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                action();
            else
                Application.Current.Dispatcher.SafeBeginInvoke(action);
        }

        /// <summary>
        /// Performs cleanup of resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Performs cleanup of resources
        /// </summary>
        public void Dispose()
        {
            // Derived commands release resources by overriding Dispose(bool); the base override is
            // empty.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
