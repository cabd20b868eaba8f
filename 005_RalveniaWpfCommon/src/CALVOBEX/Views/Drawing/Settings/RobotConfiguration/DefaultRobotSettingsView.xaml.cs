/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML
 * markup.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Settings.RobotConfiguration
{
    /// <summary>
    /// Interaction logic for DefaultRobotSettingsView.xaml
    /// </summary>
    public partial class DefaultRobotSettingsView : UserControl
    {
        public DefaultRobotSettingsView()
        {
            // Builds the control's visual tree from the XAML, so named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
