/*
 * Virtual pendant code-behind that turns button presses and the speed slider into JogManager calls
 * on the current GplContext. Pressing a jog button captures the mouse to it and starts jogging in
 * one direction; releasing the button or leaving it stops the jog. The speed slider is hooked up
 * only while a GplContext is the DataContext. The robot combo box is kept from resting on no
 * selection.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Pendant
{
    /// <summary>
    /// Interaction logic for VirtualPendantControl.xaml
    /// </summary>
    public partial class VirtualPendantControl : UserControl
    {
        private GplContext viewModel;

        public VirtualPendantControl()
        {
            InitializeComponent();
            this.DataContextChanged += VirtualPendantControl_DataContextChanged;
            comboBoxAvailableRobots.SelectionChanged += ComboBoxAvailableRobots_SelectionChanged;
        }

        private void ComboBoxAvailableRobots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 is pushed back to the first item. The handler is detached
            // around the write so the resulting SelectionChanged does not re-enter it.
            if (comboBoxAvailableRobots.SelectedIndex < 0)
            {
                comboBoxAvailableRobots.SelectionChanged -= ComboBoxAvailableRobots_SelectionChanged;
                comboBoxAvailableRobots.SelectedIndex = 0;
                comboBoxAvailableRobots.SelectionChanged += ComboBoxAvailableRobots_SelectionChanged;
            }
        }

        private void VirtualPendantControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                SystemSpeedSlider.ValueChanged -= SystemSpeedSlider_ValueChanged;
            }

            viewModel = this.DataContext as GplContext;

            if (viewModel != null)
            {
                SystemSpeedSlider.ValueChanged += SystemSpeedSlider_ValueChanged;
            }
        }

        private void JogPositiveButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            // Capturing the mouse keeps the button-up event coming to this button even when the
            // pointer is released elsewhere, so JogStop still runs.
            e.MouseDevice.Capture(button);
            viewModel?.JogManager.JogStart_PositiveDirection();
        }

        private void JogNegativeButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            e.MouseDevice.Capture(button);
            viewModel?.JogManager.JogStart_NegativeDirection();
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            viewModel?.JogManager.JogStop();
        }

        private void Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            viewModel?.JogManager.JogStop();
        }

        private void SystemSpeedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated toward zero, so 49.7 sets a speed of 49.
            viewModel.JogManager.SetSystemSpeed((int)e.NewValue);
        }
    }
}
