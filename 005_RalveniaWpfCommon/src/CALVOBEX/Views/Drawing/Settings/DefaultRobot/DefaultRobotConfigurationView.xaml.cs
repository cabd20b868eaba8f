/*
 * Code-behind for a settings page that only loads its XAML, with no logic beyond
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Settings.DefaultRobot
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
