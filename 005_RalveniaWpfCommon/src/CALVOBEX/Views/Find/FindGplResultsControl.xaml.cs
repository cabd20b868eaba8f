using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Find
{
    /// <summary>
    /// Shows the Find and Replace results.
    /// </summary>
    public partial class FindResultsControl : UserControl
    {
        private GplContext viewModel;

        /// <summary>
        /// Initialize an instance of the <see cref="FindResultsControl"/> class.
        /// </summary>
        public FindResultsControl()
        {
            InitializeComponent();

            DataContextChanged += FindResultsControl_DataContextChanged;
        }

        /// <summary>
        /// Any DataContext that is not a GplContext leaves this null.
        /// </summary>
        private void FindResultsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
            => viewModel = DataContext as GplContext;

        /// <summary>
        /// This has no null check: a double-click with no GplContext bound throws. The command is
        /// run with a null argument, so it works from its own current result selection.
        /// </summary>
        private void OnFindResultsTextBoxDoubleClick(object sender, MouseButtonEventArgs e)
            => viewModel.Commands.FindResultGotoCommand.Execute(null);
    }
}
