using System;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Defines the scope for a visualizer command.
    /// </summary>
    [Flags()]
    public enum VisualizerCommandScope
    {
        /// <summary>
        /// Flag values can be combined. Toolbar | ContextMenu is 0x3, which shows a command in both
        /// places.
        /// </summary>
        Toolbar = 0x000001,
        ContextMenu = 0x000002
    }
}
