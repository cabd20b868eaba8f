// Stand-in for HelixToolkit.Wpf's selection commands, with only the members this product's callers use: they hit-test nothing and report no selection.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class VisualsSelectedEventArgs : EventArgs { public IList<Visual3D> SelectedVisuals { get; } = new List<Visual3D>(); }

    public class ModelsSelectedEventArgs : EventArgs { }

    public class PointSelectionCommand : ICommand
    {
        public PointSelectionCommand(Viewport3D viewport, EventHandler<VisualsSelectedEventArgs> visualsSelected) { }
        public PointSelectionCommand(Viewport3D viewport, EventHandler<ModelsSelectedEventArgs> modelsSelected, EventHandler<VisualsSelectedEventArgs> visualsSelected) { }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) { }
    }

    public class RectangleSelectionCommand : PointSelectionCommand { public RectangleSelectionCommand(Viewport3D viewport, EventHandler<VisualsSelectedEventArgs> visualsSelected) : base(viewport, visualsSelected) { } }
}
