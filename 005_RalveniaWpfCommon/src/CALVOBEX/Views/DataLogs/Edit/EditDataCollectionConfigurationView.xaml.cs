using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs.Edit
{
	public partial class EditDataCollectionConfigurationView : Page
	{
		public EditDataCollectionConfigurationView() => InitializeComponent();

		/// <summary>
		/// Null when the DataContext is not this page's view model.
		/// </summary>
		private EditDataCollectionConfigurationViewModel? ViewModel => this.DataContext as EditDataCollectionConfigurationViewModel;
	}
}
