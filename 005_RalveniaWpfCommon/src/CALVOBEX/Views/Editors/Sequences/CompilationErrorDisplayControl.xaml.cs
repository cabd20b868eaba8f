/*
 * Code-behind that runs the view model's error-navigation command when the error list is
 * double-clicked, and does nothing if no GplSequenceDocumentData is bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;

public partial class CompilationErrorDisplayControl : UserControl
{
	/// <summary>
	/// Null when the DataContext is unset or of another type, so the handler skips.
	/// </summary>
	private GplSequenceDocumentData? ViewModel => this.DataContext as GplSequenceDocumentData;

	public CompilationErrorDisplayControl()
	{
		InitializeComponent();
	}

	private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		this.ViewModel?.NavigateErrorCommand.Execute();
	}
}
