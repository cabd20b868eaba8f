/*
 * Code-behind for a WPF user control whose constructor only builds the content declared in its
 * XAML.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Visualization.UI.Views.RobotConfiguration
{
    public partial class RobotConfigurationEditor : UserControl
    {
        #region Constructor

        /// <summary>
        /// Instantiate the window.
        /// </summary>
        public RobotConfigurationEditor() : base()
        {
            // Named XAML elements stay null until this runs.
            this.InitializeComponent();
        }
        #endregion
    }
}
