/*
 * Object finder templates page where double-clicking the template list starts editing the
 * template. The edit command is reached through the view model's shared VisionContext and runs
 * only when its CanExecute allows it.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for ObjectFinderTemplatesView.xaml
    /// </summary>
    public partial class ObjectFinderTemplatesView : Page
    {
        private ObjectFinderTemplatesViewModel ViewModel => this.DataContext as ObjectFinderTemplatesViewModel;

        public ObjectFinderTemplatesView()
        {
            InitializeComponent();
        }

        private void ListBoxTemplates_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null) return;

            // The command decides whether editing is possible right now, and the double-click is
            // ignored when it says no.
            if (viewModel.VisionContext.Commands.EditObjectFinderTemplateCommand.CanExecute())
            {
                viewModel.VisionContext.Commands.EditObjectFinderTemplateCommand.Execute();
            }
        }
    }
}
