using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs.Edit
{
	/// <summary>
	/// Asks a data log configuration name; the name box takes focus once loaded.
	/// </summary>
	public partial class NewLogConfigurationNameView : UserControl
	{
		public NewLogConfigurationNameView()
		{
			InitializeComponent();
			Loaded += (s, e) => NameTextBox.Focus();
		}
	}
}
