/*
 * Keeps the view model's SelectedCollectionElements in step with the element list's selection,
 * removing deselected items before adding newly selected ones. Nothing happens while the
 * DataContext is not that view model.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs.Edit
{
	public partial class EditDataCollectionConfigurationView : Page
	{
		public EditDataCollectionConfigurationView() => InitializeComponent();

		private EditDataCollectionConfigurationViewModel? ViewModel => this.DataContext as EditDataCollectionConfigurationViewModel;

		private void CollectionElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The view model's data ID, unit and array commands act on the elements selected here.
			var viewModel = this.ViewModel;
			if (viewModel is null)
			{
				return;
			}
			// Each change event carries only the difference, so the collection is updated item by
			// item rather than rebuilt.
			foreach (DataLoggerCollectionElement element in e.RemovedItems)
			{
				viewModel.SelectedCollectionElements.Remove(element);
			}
			foreach (DataLoggerCollectionElement element in e.AddedItems)
			{
				viewModel.SelectedCollectionElements.Add(element);
			}
		}
	}
}
