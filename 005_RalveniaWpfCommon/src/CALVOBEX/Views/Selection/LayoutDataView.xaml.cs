using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection
{
    /// <summary>
    /// Interaction logic for LayoutDataView.xaml
    /// </summary>
    public partial class LayoutDataView : Page
    {
        /// <summary>
        /// Exposes the data context class as a properly typed element
        /// </summary>
        private LayoutDataViewModel ViewModel
        {
            get { return this.DataContext as LayoutDataViewModel; }
        }

        public LayoutDataView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Indicates that the user has double clicked in the list, equivalent to an accept request
        /// </summary>
        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LayoutDataViewModel vm = ViewModel;
            if (vm == null) return;

            // A double click accepts the selection only when new layouts are not allowed;
            // otherwise it does nothing.
            if (!vm.AllowNewLayout)
            {
                vm.AcceptCommand.Execute(null);
            }
        }
    }
}
