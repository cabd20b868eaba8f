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

namespace Ralvenia.Wpf.Common.General.Views.Statements
{
	/// <summary>
	/// Interaction logic for CustomStatementsView.xaml
	/// </summary>
	public partial class CustomStatementsView : Page
	{
		/// <summary>
		/// The page has no code-behind logic beyond loading its XAML. All of its behaviour comes
		/// from bindings on the DataContext.
		/// </summary>
		public CustomStatementsView()
		{
			InitializeComponent();
		}
	}
}
