/*
 * Keeps a camera, a scene, a list of managers and an ordered list of toolbar commands, and has
 * every command re-check its availability whenever the interaction mode changes, a manager is
 * added or removed, a visual is added to or removed from the scene, or the scene's selection
 * changes. When a command's IsAvailable changes, AvailableCommandsUpdated is raised, and each
 * command execution is passed on through CommandExecuted. A table keyed by type lets callers
 * register one action per handle type and later run it through Associate. Dispose disposes
 * managers and commands, ignoring their errors, then empties both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering
{

    /// <summary>
    /// Service for interacting with and maintaining a visualization
    /// </summary>
    public class VisualizerService : NotifierBase, IVisualizerService
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        /// <summary>
        /// Taken only around adding a manager to or removing one from the list.
        /// </summary>
        private readonly object lockObject;

        private readonly List<IVisualizerManager> managers;
        /// <summary>
        /// One delegate per exact runtime type; registering again for the same type replaces the
        /// earlier action.
        /// </summary>
        private readonly Dictionary<Type, Delegate> associationActions;

        private InteractionMode interactionMode;

        public event EventHandler<EventArgs> CommandExecuted;
        public event EventHandler<EventArgs> AvailableCommandsUpdated;

        #region Properties

        public CameraView Camera { get; }
        public VisualScene Scene { get; }

        public InteractionMode InteractionMode
        {
            get => this.interactionMode;
            set
            {
                if (this.UpdateValue(value, ref this.interactionMode))
                {
                    // Runs only when UpdateValue reports a real change, so setting the same mode
                    // again does not re-check the commands.
                    this.UpdateCommandAvailability();
                }
            }
        }

        /// <summary>
        /// Returns a new array on each call, so callers can enumerate it while managers are added
        /// or removed.
        /// </summary>
        public IVisualizerManager[] VisualizerManagers { get => this.managers.ToArray(); }

        /// <summary>
        /// Filtered again on each read, so the result reflects availability at the moment of the
        /// call.
        /// </summary>
        public VisualizerCommandBase[] AvailableCommands { get => this.Commands.Where(c => c.IsAvailable).ToArray(); }
        public ExtendedObservableCollection<VisualizerCommandBase> Commands { get; private set; }

        #endregion

        public VisualizerService(ILogService logService, ILanguageService languageService)
        {
            this.logService = logService;
            this.languageService = languageService;
            this.lockObject = new object();

            this.managers = new List<IVisualizerManager>();
            this.Camera = new CameraView();
            this.Scene = new VisualScene();
            this.Scene.VisualAdded += Scene_VisualAddedOrRemoved;
            this.Scene.VisualRemoved += Scene_VisualAddedOrRemoved;
            this.Scene.PropertyChanged += Scene_PropertyChanged;

            this.InteractionMode = InteractionMode.None;

            // Initialize commands
            this.Commands = new ExtendedObservableCollection<VisualizerCommandBase>();
            this.associationActions = new Dictionary<Type, Delegate>();

            // The order of these calls sets the order of Commands. The reset command also runs
            // once right away.
            this.AddCommand<ResetCameraCommand>().Execute();
            this.AddCommand<ChangeCameraDisplayCommand>();
            // The separators split the commands into groups, and each separator gets its own
            // margin.
            this.AddCommand<SeparatorCommand>().Margin = new System.Windows.Thickness(1, 0, 4, 0);
            this.AddCommand<DefaultModeCommand>();
            this.AddCommand<PanModeCommand>();
            this.AddCommand<RotateModeCommand>();
            this.AddCommand<ZoomModeCommand>();
            this.AddCommand<PointSelectionModeCommand>();
            this.AddCommand<AreaSelectionModeCommand>();
            this.AddCommand<SeparatorCommand>().Margin = new System.Windows.Thickness(2, 0, 4, 0);
        }

        public void Add(IVisualizerManager manager)
        {
            lock (this.lockObject)
            {
                this.managers.Add(manager);
            }
            UpdateCommandAvailability();
        }

        public void Remove(IVisualizerManager manager)
        {
            lock(this.lockObject)
            {
                this.managers.Remove(manager);
            }
            UpdateCommandAvailability();
        }

        public T AddCommand<T>() where T : VisualizerCommandBase
        {
            // T needs a public constructor that accepts (log service, language service, this
            // service), or Activator throws MissingMethodException at run time.
            var instance = (T)Activator.CreateInstance(typeof(T), this.logService, this.languageService, this);
            this.AddCommand(instance);
            return instance;
        }


        public void AddCommand(VisualizerCommandBase command)
        {
            this.Commands.Add(command);
            // Availability is checked before the handlers are attached, so an IsAvailable change
            // from this first check does not raise AvailableCommandsUpdated.
            command.CheckAvailability();
            command.PropertyChanged += Command_PropertyChanged;
            command.CommandExecuted += Command_CommandExecuted;
        }

        public void Select(IEnumerable<VisualObjectBase> selection)
        {
            foreach (var visual in this.Scene.VisualObjects)
            {
                // Every visual in the scene is set: visuals not in the selection are deselected,
                // so an empty selection clears everything. The selection is searched once for each
                // visual.
                visual.IsSelected = selection.Contains(visual);
            }
        }

        /// <summary>
        /// Calls a register method for the model belonging to the specified element
        /// </summary>
        /// <param name="handle"></param>
        public void Associate(object handle)
        {
            if (handle == null) return;

            var type = handle.GetType();
            // Matching uses the exact runtime type, so an action registered for a base type does
            // not fire for a derived handle. A type with no registered action is ignored.
            if (this.associationActions.ContainsKey(type))
            {
                // DynamicInvoke wraps any exception thrown by the action in a
                // TargetInvocationException.
                this.associationActions[type].DynamicInvoke(handle);
            }
        }

        /// <summary>
        /// Registers a model or visualization action
        /// </summary>
        /// <param name="function"></param>
        public void RegisterAssociation<T>(Action<T> function)
        {
            var type = typeof(T);
            if (this.associationActions.ContainsKey(type))
            {
                this.associationActions[type] = function;
            }
            else this.associationActions.Add(type, function);
        }

        #region IDisposable Support 
        // Based on https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.100).aspx

        public void Dispose()
        {
            // Each manager is disposed in its own try block, so one failure does not stop the
            // others from being disposed.
            foreach (var manager in this.managers)
            {
                try
                {
                    manager.Dispose();
                }
                catch { /*not interested*/ }
            }
            this.managers.Clear();

            foreach (var command in this.Commands)
            {
                try
                {
                    command.Dispose();
                }
                catch { /*not interested*/ }
            }
            this.Commands.Clear();
        }

        private void UpdateCommandAvailability()
        {
            foreach(var command in this.Commands)
            {
                command.CheckAvailability();
            }
        }

        private void Scene_VisualAddedOrRemoved(VisualObjectBase visualObject)
        {
            this.UpdateCommandAvailability();
        }

        private void Scene_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the selection matter here; other scene property changes are ignored.
            if(e.PropertyName == nameof(this.Scene.SelectedVisualObjects))
            {
                this.UpdateCommandAvailability();
            }
        }

        private void Command_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(VisualizerCommandBase.IsAvailable))
            {
                AvailableCommandsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Command_CommandExecuted(object sender, EventArgs e)
        {
            // The command is passed on as the sender, so handlers can tell which command ran.
            CommandExecuted?.Invoke(sender, e);

        }
        #endregion

    }
}
