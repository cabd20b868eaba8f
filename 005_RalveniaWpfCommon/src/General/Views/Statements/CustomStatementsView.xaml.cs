using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Microsoft.Win32;
using Ralvenia.Common.Code.GplEditor.Statements;
using Ralvenia.Common.Core.Graphs;
using Ralvenia.Common.Core.Services.Files;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Layout;
using Ralvenia.Wpf.Common.Core;
using Ralvenia.Wpf.Common.Resources.Services.BarManager;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Dispatcher;
using Ralvenia.Wpf.Common.Resources.Services.FileExplorer;
using Ralvenia.Wpf.Common.Resources.Services.Graph;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Resources;
using Ralvenia.Wpf.Common.Resources.Services.ThumbnailProvider;
using Ralvenia.Wpf.Common.Resources.ViewModels;
using Ralvenia.Wpf.Common.Resources.Views.Windows;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Graph;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Markup;
using Path = System.IO.Path;
using Ralvenia.Common.Code.Gpl;
using Ralvenia.Common.Communication.ServerCommunication.Helpers;
using Ralvenia.Wpf.Common.Resources.Views.Windows.Print;
using Microsoft.Win32;
using Ralvenia.Common.Code.Statements;
using Microsoft.WindowsAPICodePack.Dialogs;
using Ralvenia.Wpf.Common.Resources.Controls.Graph;
using Ralvenia.Wpf.Common.Resources.Controls.Explorer;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors;
using Ralvenia.Communication.Helpers;
using Ralvenia.Common.Tools.Gpl;
using Ralvenia.Common.Communication.Services.Gpl.RemoteInterpreters;
using Ralvenia.Common.Core.Services.Dialogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.GlobalData.Services.Editors;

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
