/*
 * Keeps the table of contents scrolled to the current step by watching the data context's property
 * changes. The handler moves with the data context and unsubscribes from the old view model, so a
 * replaced one no longer drives scrolling.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Process.View
{
    /// <summary>
    /// Interaction logic for TableOfContentsControl.xaml
    /// </summary>
    public partial class TableOfContentsControl : UserControl
    {
        public TableOfContentsControl()
        {
            InitializeComponent();

            DataContextChanged += TableOfContentsControl_DataContextChanged;
        }

        private void TableOfContentsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ViewModelBase oldViewModel)
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            if (e.NewValue is ViewModelBase newViewModel)
            {
                newViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when the data context also implements IStepProvider; ContainerFromItem
            // returns null when no container exists for the step yet, and then no scrolling
            // happens.
            if (e.PropertyName == "CurrentStep")
            {
                if (DataContext is IStepProvider viewModel)
                {
                    StepBase current = viewModel.CurrentStep;
                    if (current != null)
                    {
                        if (TOCControl.ItemContainerGenerator.ContainerFromItem(current) is FrameworkElement element)
                        {
                            element.BringIntoView();
                        }
                    }
                }
            }
        }
    }
}
