/*
 * Keeps the mode combo box in step with the UseStereoCalibration flag of the data context's vision
 * settings, where index 0 means stereo calibration and index 1 means it is off. A context change
 * sets the box from the flag, and a selection change writes the flag back.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Controls
{
    /// <summary>
    /// Interaction logic for VisionLocationOptionsControl.xaml
    /// </summary>
    public partial class VisionLocationOptionsControl : UserControl
    {
        public VisionLocationOptionsControl()
        {
            this.InitializeComponent();

            this.DataContextChanged += (_, e) =>
            {
                if (this.ViewModel == null)
                    return;

                this.comboBoxMode.SelectedIndex = this.ViewModel.VisionSettings.UseStereoCalibration ? 0 : 1;
            };
        }

        /// <summary>
        /// Because this uses as, a context that does not implement IHasVisionProcessSettings gives
        /// null, and both handlers then return without doing anything.
        /// </summary>
        private IHasVisionProcessSettings ViewModel => this.DataContext as IHasVisionProcessSettings;

        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ViewModel == null)
                return;

            this.ViewModel.VisionSettings.UseStereoCalibration = this.comboBoxMode.SelectedIndex == 0;
        }
    }
}
