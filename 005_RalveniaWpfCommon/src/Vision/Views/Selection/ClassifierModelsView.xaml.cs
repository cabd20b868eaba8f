/*
 * Classifier models page where double-clicking the model list starts editing the model. The edit
 * command is reached through the view model's shared VisionContext and runs only when its
 * CanExecute allows it.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for ClassifierModelsView.xaml
    /// </summary>
    public partial class ClassifierModelsView : Page
    {
        private ClassifierModelsViewModel ViewModel => this.DataContext as ClassifierModelsViewModel;

        public ClassifierModelsView()
        {
            InitializeComponent();
        }

        private void ListBoxModels_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null) return;

            // The command decides whether editing is possible right now, and the double-click is
            // ignored when it says no.
            if (viewModel.VisionContext.Commands.EditClassifierModelCommand.CanExecute())
            {
                viewModel.VisionContext.Commands.EditClassifierModelCommand.Execute();
            }
        }
    }
}
