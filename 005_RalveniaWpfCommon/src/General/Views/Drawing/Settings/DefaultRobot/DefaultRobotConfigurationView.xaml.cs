/*
 * Code-behind for a page that only builds its markup-defined content and runs no logic of its own.
 */
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Settings.DefaultRobot;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ralvenia.Wpf.Common.General.Views.Drawing.Settings.DefaultRobot
{
	/// <summary>
	/// Interaction logic for DefaultRobotConfigurationView.xaml
	/// </summary>
	public partial class DefaultRobotConfigurationView : Page
	{
		public DefaultRobotConfigurationView()
		{
			InitializeComponent();
		}
	}
}
