/*
 * Declares disposable, change-notifying visualizer properties: camera, scene and interaction mode,
 * a list of state managers changed through Add and Remove, and a command collection with an
 * available subset tied to UpdateCommandAvailability.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Defines the contract for the visualizer properties.
    /// </summary>
    public interface IVisualizerProperties : IDisposable, INotifyPropertyChanged
    {
        #region Events

        event EventHandler<EventArgs> CommandExecuted;

        event EventHandler<EventArgs> AvailableCommandsUpdated;

        #endregion Events

        #region Properties

        CameraView Camera { get; }

        VisualScene Scene { get; }

        InteractionMode InteractionMode { get; set; }

        IVisualizerStateManager[] VisualizerManagers { get; }

        ExtendedObservableCollection<VisualizerCommandBase> Commands { get; }

        VisualizerCommandBase[] AvailableCommands { get; }

        #endregion Properties

        #region Data Model

        void Add(IVisualizerStateManager manager);

        void Remove(IVisualizerStateManager manager);

        void Associate(object handle);

        bool CanAssociate(object handle);

        /// <summary>
        /// Registers an action and a predicate over T; Associate and CanAssociate take an untyped
        /// handle that such registrations can match.
        /// </summary>
        void RegisterAssociation<T>(Action<T> function, Func<T, bool> predicate);

        void AddCommand(VisualizerCommandBase command);

        /// <summary>
        /// AvailableCommandsUpdated is the event paired with this refresh.
        /// </summary>
        void UpdateCommandAvailability();

        #endregion Data Model
    }
}
