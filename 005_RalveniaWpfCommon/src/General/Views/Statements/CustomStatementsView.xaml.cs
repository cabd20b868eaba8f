/*
 * Mirrors the multi-selection of the statement and resource lists into the view model's
 * SelectedStatements and SelectedResources collections.
 */
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Microsoft.Win32;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Markup;
using Path = System.IO.Path;
using Microsoft.Win32;
using Ralvenia.Common.Code.Statements;
using Microsoft.WindowsAPICodePack.Dialogs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Resources;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.Views.Statements
{
	/// <summary>
	/// Interaction logic for CustomStatementsView.xaml
	/// </summary>
	public partial class CustomStatementsView : Page
	{
		/// <summary>
		/// The page's behaviour comes from bindings on the DataContext; the code-behind only copies
		/// the lists' multiple selections into the view model.
		/// </summary>
		public CustomStatementsView()
		{
			InitializeComponent();
		}

		private CustomStatementsViewModel ViewModel => DataContext as CustomStatementsViewModel;

		private void StatementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;

			// Clearing first and then adding every selected item rebuilds the collection on each
			// change, so deselections are reflected too. With no view model, the selection is not
			// copied.
			viewModel.SelectedStatements.Clear();
			// Cast throws if the list holds an item that is not a CustomStatementDefinition.
			viewModel.SelectedStatements.AddRange(statementList.SelectedItems.Cast<CustomStatementDefinition>());
		}

		private void ResourceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;

			viewModel.SelectedResources.Clear();
			// The same rebuild for resources; every selected item must be a StatementResource or
			// Cast throws.
			viewModel.SelectedResources.AddRange(resourceList.SelectedItems.Cast<StatementResource>());
		}
	}
}
