/*
 * Code-behind that keeps the current GplContext from the DataContext and turns a double-click in
 * the compilation results into that context's CompilationErrorGotoCommand, run with no parameter.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Compilation
{
    /// <summary>
    /// Interaction logic for CompilationControl.xaml
    /// </summary>
    public partial class CompilationControl : UserControl
    {
        private GplContext viewModel;

        public CompilationControl()
        {
            InitializeComponent();
            this.DataContextChanged += CompilationControl_DataContextChanged;
        }

        private void CompilationControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as cast leaves viewModel null when the new DataContext is not a GplContext.
            viewModel = this.DataContext as GplContext;
        }

        private void OnCompilationResultsDoubleClick(object sender, MouseButtonEventArgs e)
        {
            viewModel.Commands.CompilationErrorGotoCommand.Execute(null);
        }
    }
}
