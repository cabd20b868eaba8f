/*
 * Activates the IOState of whichever GplContext is the DataContext and deactivates the previous
 * one whenever the DataContext changes.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using System.Windows;
using System.Windows.Controls;
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.IO
{
    /// <summary>
    /// Interaction logic for IODisplayControl.xaml
    /// </summary>
    public partial class IODisplayControl : UserControl
    {
        GplContext ViewModel;
        public IODisplayControl()
        {
            InitializeComponent();
            this.DataContextChanged += IODisplayControl_DataContextChanged;
        }

        private void IODisplayControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old state is deactivated before the new one is taken, so switching contexts
            // leaves only one active; a DataContext that is not a GplContext leaves none active.
            if (ViewModel is not null)
            {
                ViewModel.IOState.Deactivate();
            }
            ViewModel = DataContext as GplContext;
            if(ViewModel is not null)
            {
                ViewModel.IOState.Activate();
            }
        }
    }
}
