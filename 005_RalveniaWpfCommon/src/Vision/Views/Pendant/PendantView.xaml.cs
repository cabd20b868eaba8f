/*
 * Code-behind for a jog pendant control that passes mouse and click input to the Manager of the
 * data context's PendantViewModel. Pressing a jog button captures the mouse on that button and
 * starts motion in one direction. Releasing the button, or the pointer leaving it, stops the jog.
 * Each mode button and the speed slider map to a single manager call, and the slider handler is
 * attached only after a data context has been set.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Pendant;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Pendant
{
    /// <summary>
    /// Interaction logic for PendantView.xaml
    /// </summary>
    public partial class PendantView : UserControl
    {
        /// <summary>
        /// Looked up on every access, and null when the data context is not a PendantViewModel.
        /// </summary>
        private PendantViewModel ViewModel => this.DataContext as PendantViewModel;

        public PendantView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.PendantView_DataContextChanged;
        }

        private void PendantView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The slider is hooked up here rather than in the constructor, so speed changes reach
            // the manager only after a data context arrives.
            this.SystemSpeedSlider.ValueChanged += this.SystemSpeedSlider_ValueChanged;
        }

        private void JogPositiveButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            // Capturing the mouse sends later mouse input to this button even if the pointer moves
            // off it, so the button-up that calls JogStop still arrives.
            e.MouseDevice.Capture(button);

            this.ViewModel.Manager.JogStart_PositiveDirection();
        }

        private void JogNegativeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            e.MouseDevice.Capture(button);

            this.ViewModel.Manager.JogStart_NegativeDirection();
        }

        /// <summary>
        /// Stops jogging when the pointer leaves a button, so motion does not continue once the
        /// user moves away.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ViewModel.Manager.JogStop();
        }

        private void Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ViewModel.Manager.JogStop();
        }

        private void IdleModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Manager.SetComputerControl();
        }

        private void WorldModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Manager.SetWorldMode();
        }

        private void ToolModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Manager.SetToolMode();
        }

        private void JointModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Manager.SetJointMode();
        }

        private void FreeModeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Manager.SetFreeMode();
        }

        private void SystemSpeedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated toward zero before it is sent; for example, 37.9
            // becomes speed 37.
            this.ViewModel.Manager.SetSystemSpeed((int)e.NewValue);
        }
    }
}
