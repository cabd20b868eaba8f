// Stand-in for OxyPlot.Wpf's PlotView, with only the members this product's callers use.
// It holds the plot model and controller; it draws nothing and passes no mouse input on.
using System.Windows;
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView));
        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(nameof(Controller), typeof(IPlotController), typeof(PlotView));
        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }
        public IPlotController Controller { get => (IPlotController)GetValue(ControllerProperty); set => SetValue(ControllerProperty, value); }
        public void InvalidatePlot(bool updateData = true) { }
    }
}
