/*
 * Holds the visualizer's shared state: camera, scene, interaction mode, registered state managers,
 * the command list and per-type association handlers. Command availability is rechecked in several
 * cases: a change of interaction mode, adding or removing a manager, adding or removing a scene
 * visual, or a change to the scene's selections. Commands report availability changes back through
 * PropertyChanged; these are re-raised as AvailableCommandsUpdated, and command execution is
 * relayed through CommandExecuted. Association lets callers register, per exact runtime type, an
 * action and a predicate that decide what happens when an object is handed to the visualizer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    public class VisualizerProperties : NotifierBase, IVisualizerProperties
    {
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly object lockObject;
        private readonly List<IVisualizerStateManager> managers;
        /// <summary>
        /// Keyed by exact type; values are stored as Delegate and called through DynamicInvoke,
        /// since each entry has a different parameter type.
        /// </summary>
        private readonly Dictionary<Type, Delegate> associationActions;
        private readonly Dictionary<Type, Delegate> associationPredicate;
        private InteractionMode interactionMode;

        public CameraView Camera { get; }
        public VisualScene Scene { get; }
        public InteractionMode InteractionMode
        {
            get => interactionMode;
            set
            {
                if(UpdateValue(value, ref interactionMode))
                {
                    UpdateCommandAvailability();
                }
            }
        }
        /// <summary>
        /// Built under no lock; callers get a copy, so later Add or Remove calls do not change an
        /// array already returned.
        /// </summary>
        public IVisualizerStateManager[] VisualizerManagers => managers.ToArray();
        /// <summary>
        /// Filtered anew on each access from each command's current IsAvailable value.
        /// </summary>
        public VisualizerCommandBase[] AvailableCommands => Commands.Where(c => c.IsAvailable).ToArray();
        public ExtendedObservableCollection<VisualizerCommandBase> Commands { get; private set; }
        public event EventHandler<EventArgs> CommandExecuted;
        public event EventHandler<EventArgs> AvailableCommandsUpdated;

        public VisualizerProperties(ILogService logService, ILanguageService languageService)
        {
            this.logService = logService;
            this.languageService = languageService;
            lockObject = new object();
            managers = new List<IVisualizerStateManager>();
            Camera = new CameraView();
            Scene = new VisualScene();
            Scene.VisualAdded += Scene_VisualAddedOrRemoved;
            Scene.VisualRemoved += Scene_VisualAddedOrRemoved;
            Scene.PropertyChanged += Scene_PropertyChanged;
            InteractionMode = InteractionMode.None;
            Commands = new ExtendedObservableCollection<VisualizerCommandBase>();
            associationActions = new Dictionary<Type, Delegate>();
            associationPredicate = new Dictionary<Type, Delegate>();
        }

        public void Add(IVisualizerStateManager manager)
        {
            // Only the list change is locked; the availability recheck runs after the lock is
            // released.
            lock (lockObject)
            {
                managers.Add(manager);
            }

            UpdateCommandAvailability();
        }

        public void Remove(IVisualizerStateManager manager)
        {
            lock (lockObject)
            {
                managers.Remove(manager);
            }

            UpdateCommandAvailability();
        }

        /// <summary>
        /// Availability is checked once on entry so the command starts in a correct state before
        /// its own change events are observed.
        /// </summary>
        public void AddCommand(VisualizerCommandBase command)
        {
            Commands.Add(command);
            command.CheckAvailability();
            command.PropertyChanged += Command_PropertyChanged;
            command.CommandExecuted += Command_CommandExecuted;
        }

        public void Associate(object handle)
        {
            if(handle == null)
            {
                return;
            }

            // Lookup uses the handle's exact runtime type, so an instance of a subclass of a
            // registered type finds no entry and nothing runs.
            var type = handle.GetType();
            if (associationActions.ContainsKey(type))
            {
                associationActions[type].DynamicInvoke(handle);
            }
        }

        /// <summary>
        /// Returns false for null, for an unregistered type, or when the predicate result is not a
        /// bool.
        /// </summary>
        public bool CanAssociate(object handle)
        {
            if (handle == null)
            {
                return false;
            }

            var type = handle.GetType();
            if (associationPredicate.ContainsKey(type))
            {
                var result = associationPredicate[type].DynamicInvoke(handle);
                if(result.GetType() == typeof(bool))
                {
                    return (bool)result;
                }
            }

            return false;
        }

        public void RegisterAssociation<T>(Action<T> function, Func<T, bool> predicate)
        {
            var type = typeof(T);
            // The indexer adds the first registration for a type and replaces any later one.
            associationActions[type] = function;
            associationPredicate[type] = predicate;
        }

        public void UpdateCommandAvailability()
        {
            foreach (var command in Commands)
            {
                command.CheckAvailability();
            }
        }

        /// <summary>
        /// Each manager and command is disposed in its own try so one failure does not stop the
        /// rest; exceptions are discarded, and both collections are emptied afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach(var manager in managers)
            {
                try
                {
                    manager.Dispose();
                }
                catch { }
            }
            managers.Clear();

            foreach(var command in Commands)
            {
                try
                {
                    command.Dispose();
                }
                catch { }
            }
            Commands.Clear();
        }

        private void Scene_VisualAddedOrRemoved(VisualObjectBase visualObject)
        {
            UpdateCommandAvailability();
        }

        private void Scene_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other scene property changes are ignored; only a change to the selections can affect
            // which commands apply.
            if(e.PropertyName == nameof(Scene.Selections))
            {
                UpdateCommandAvailability();
            }
        }

        private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only availability changes are forwarded, so listeners can refresh AvailableCommands
            // without reacting to every command property.
            if(e.PropertyName == nameof(VisualizerCommandBase.IsAvailable))
            {
                AvailableCommandsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Re-raised with the command itself as sender, so subscribers can tell which command ran.
        /// </summary>
        private void Command_CommandExecuted(object sender, EventArgs e) => CommandExecuted?.Invoke(sender, e);
    }
}
