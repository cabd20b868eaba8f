/*
 * Declares the visualizer's interaction modes, a flags enum for where a command appears, and the
 * service contract. The service contract exposes the camera, scene, managers and commands, raises
 * events when commands run or the available set changes, and reports property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers;
using Point = System.Windows.Point;
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering
{
    public enum InteractionMode
    {
        /// <summary>
        /// Zero is None, so a default or unset mode means no interaction.
        /// </summary>
        None = 0,
        Pan = 1,
        Rotate = 2,
        Zoom = 3,
        PointSelection = 4,
        AreaSelection = 5
    }
    /// <summary>
    /// The values are distinct bits, so Toolbar | ContextMenu, which is 3, marks a command for both
    /// places.
    /// </summary>
    [Flags]
    public enum VisualizerCommandScope
    {
        Toolbar = 1, 
        ContextMenu = 2
    }
    public interface IVisualizerService : IDisposable, INotifyPropertyChanged
    {
        event EventHandler<EventArgs> CommandExecuted;
        event EventHandler<EventArgs> AvailableCommandsUpdated;
        CameraView Camera { get; }
        VisualScene Scene { get; }
        InteractionMode InteractionMode { get; set; }
        IVisualizerManager[] VisualizerManagers { get; }
        ExtendedObservableCollection<VisualizerCommandBase> Commands { get; }
        VisualizerCommandBase[] AvailableCommands { get; }
        void Add(IVisualizerManager manager);
        void Remove(IVisualizerManager manager);
        void Select(IEnumerable<VisualObjectBase> selection);
        void Associate(object handle);
        void RegisterAssociation<T>(Action<T> function);
        /// <summary>
        /// The generic overload creates the command from its type and returns it, while the other
        /// overload adds an instance the caller already built.
        /// </summary>
        T AddCommand<T>() where T : VisualizerCommandBase;
        void AddCommand(VisualizerCommandBase command);
    }
}
