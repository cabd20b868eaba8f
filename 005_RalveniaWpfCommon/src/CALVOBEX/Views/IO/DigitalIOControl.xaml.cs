/*
 * A control that shows digital input, output and soft signals from an IOState. The user can select
 * signals, double-click a signal to switch it, and force signals or clear forces from a context
 * menu. Each left press is stored together with its Ctrl and Shift state, and the press starts a
 * 300 ms DispatcherTimer. A second press while the timer is running is treated as a double click
 * and switches the signal's state through IOState.IOManager. If the timer elapses first, the
 * stored press is handled as a single click that changes selection. The context menu handlers look
 * up the signal from the DataContext of the menu's target and send their requests to the same
 * IOManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO;
using Ralvenia.Wpf.Common.Resources.Helpers;


namespace Ralvenia.Wpf.Common.CALVOBEX.Views.IO
{
    /// <summary>
    /// Interaction logic for DigitalIOControl.xaml
    /// </summary>
    public partial class DigitalIOControl : UserControl
    {
        /// <summary>
        /// The double-click window in milliseconds; this value is used instead of the system
        /// double-click setting.
        /// </summary>
        private const int DoubleClickDelay = 300;
        private readonly Brush unselectedBrush;
        private DispatcherTimer clickTimer;
        private bool isDoubleClick;
        /// <summary>
        /// The latest press, kept so the timer's Tick handler can resolve the clicked signal after
        /// the event itself has finished.
        /// </summary>
        private MouseButtonEventArgs clickEventArgs;
        private bool isControlKeyPressed;
        private bool isShiftKeyPressed;

        /// <summary>
        /// The source of signals and of the IOManager; every click and menu handler does nothing
        /// while this is null.
        /// </summary>
        public static readonly DependencyProperty IOStateProperty =
            DependencyProperty.Register(nameof(IOState), typeof(IOState), typeof(DigitalIOControl), new PropertyMetadata(default(IOState)));
        public IOState IOState
        {
            get => (IOState)GetValue(IOStateProperty);
            set => SetValue(IOStateProperty, value);
        }

        /// <summary>
        /// This gates single-click selection only; double-click switching ignores it.
        /// </summary>
        public static readonly DependencyProperty AllowSelectionProperty =
            DependencyProperty.Register(nameof(AllowSelection), typeof(bool), typeof(DigitalIOControl), new PropertyMetadata(false));
        public bool AllowSelection
        {
            get => (bool)GetValue(AllowSelectionProperty);
            set => SetValue(AllowSelectionProperty, value);
        }

        public static readonly DependencyProperty SelectionBrushProperty =
            DependencyProperty.Register(nameof(SelectionBrush), typeof(Brush), typeof(DigitalIOControl), new PropertyMetadata(Brushes.LightBlue));
        public Brush SelectionBrush
        {
            get => (Brush)GetValue(SelectionBrushProperty);
            set => SetValue(SelectionBrushProperty, value);
        }

        /// <summary>
        /// When true, a Ctrl+click flips one signal's selection; otherwise a click selects only the
        /// clicked signal.
        /// </summary>
        public static readonly DependencyProperty AllowMultipleSelectionsProperty =
            DependencyProperty.Register(nameof(AllowMultipleSelections), typeof(bool), typeof(DigitalIOControl), new PropertyMetadata(false));
        public bool AllowMultipleSelections
        {
            get => (bool)GetValue(AllowMultipleSelectionsProperty);
            set => SetValue(AllowMultipleSelectionsProperty, value);

        }

        public static readonly DependencyProperty ShowDigitalOutputsProperty =
            DependencyProperty.Register(nameof(ShowDigitalOutputs), typeof(bool), typeof(DigitalIOControl), new PropertyMetadata(true));
        public bool ShowDigitalOutputs
        {
            get => (bool)GetValue(ShowDigitalOutputsProperty);
            set => SetValue(ShowDigitalOutputsProperty, value);
        }
        public static readonly DependencyProperty ShowDigitalInputsProperty =
            DependencyProperty.Register(nameof(ShowDigitalInputs), typeof(bool), typeof(DigitalIOControl), new PropertyMetadata(true));
        public bool ShowDigitalInputs
        {
            get => (bool)GetValue(ShowDigitalInputsProperty);
            set => SetValue(ShowDigitalInputsProperty, value);
        }
        public static readonly DependencyProperty ShowSoftSignalsProperty =
            DependencyProperty.Register(nameof(ShowSoftSignals), typeof(bool), typeof(DigitalIOControl), new PropertyMetadata(true));
        public bool ShowSoftSignals
        {
            get => (bool)GetValue(ShowSoftSignalsProperty);
            set => SetValue(ShowSoftSignalsProperty, value);
        }

        public DigitalIOControl()
        {
            InitializeComponent();

            unselectedBrush = Brushes.Transparent;
            
            // A single timer is reused for every press; it runs only between a first press and
            // either its Tick or a second press.
            this.clickTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(DoubleClickDelay),
            };
            this.clickTimer.Tick += this.OnClickTimerElapsed;

        }

        private void MenuItem_ForceOn(object sender, RoutedEventArgs e)
        {
            if (!GetDigitalSignalInScope(sender, out IOState context, out SelectableDigitalSignal signal, out var _))
            {
                return;
            }
            context.IOManager.ForceSignal(signal.Number, true);
        }

        private void MenuItem_ForceOff(object sender, RoutedEventArgs e)
        {
            if (!GetDigitalSignalInScope(sender, out IOState context, out SelectableDigitalSignal signal, out var _))
            {
                return;
            }
            context.IOManager.ForceSignal(signal.Number, false);
        }

        private void MenuItem_ForceClear(object sender, RoutedEventArgs e)
        {
            if (!GetDigitalSignalInScope(sender, out IOState context, out SelectableDigitalSignal signal, out var _))
            {
                return;
            }
            context.IOManager.ClearSignalForce(signal.Number);
        }

        private void MenuItem_ForceClearAll(object sender, RoutedEventArgs e)
        {
            if (!GetDigitalSignalInScope(sender, out IOState context, out SelectableDigitalSignal signal, out var _))
            {
                return;
            }
            // Clears forces by the clicked signal's Signal value rather than its Number, so the
            // whole group sharing that value is affected.
            context.IOManager.ClearSignalsOfType(signal.Signal);
        }

        private void Border_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!GetDigitalSignalInScope(sender, out var _, out SelectableDigitalSignal signal, out var contextMenu))
            {
                return;
            }
            // Force Off is disabled when the signal is already forced off and Force On when it is
            // already forced on; Clear is enabled only when some force is present.
            SetMenuItemState(contextMenu, "menuItemForceOff", !signal.IsForcedOff);
            SetMenuItemState(contextMenu, "menuItemForceOn", !signal.IsForcedOn);
            SetMenuItemState(contextMenu, "menuItemForceClear", signal.IsForcedOn || signal.IsForcedOff);
        }

        /// <summary>
        /// Accepts two kinds of sender. A MenuItem must be a direct child of the ContextMenu, and
        /// the signal is the DataContext of the menu's placement target. A Border supplies its own
        /// ContextMenu and DataContext. The method returns true only when the menu, the signal and
        /// IOState are all found; context is set to IOState even when it returns false.
        /// </summary>
        private bool GetDigitalSignalInScope(object sender, out IOState context, out SelectableDigitalSignal signal, out ContextMenu contextMenu)
        {
            contextMenu = null;
            signal = null;
            if (sender is MenuItem menuItem)
            {
                contextMenu = menuItem?.Parent as ContextMenu;
                var border = contextMenu?.PlacementTarget as FrameworkElement;
                signal = border?.DataContext as SelectableDigitalSignal;
            }
            if (sender is Border target)
            {
                contextMenu = target.ContextMenu;
                signal = target.DataContext as SelectableDigitalSignal;
            }
            context = IOState;
            return contextMenu != null && signal != null && context != null;
        }

        private void SetMenuItemState(ContextMenu contextMenu, string name, bool isAvailable)
        {
            // The item is found by its logical name; if no such item exists, nothing happens.
            if (LogicalTreeHelper.FindLogicalNode(contextMenu, name) is MenuItem menuItem)
            {
                menuItem.IsEnabled = isAvailable;
            }
        }

        private SelectableDigitalSignal GetDigitalSignal(MouseButtonEventArgs e)
        {
            // A source that is not a UIElement, such as a text element inside a template, yields
            // no signal.
            if (e.OriginalSource is not UIElement originalSource)
            {
                return null;
            }
            // Walks up to the nearest ContentPresenter, which is the item container, so a press on
            // any part of an item's template resolves to that item's data.
            var item = originalSource.FindVisualParent<ContentPresenter>();
            if (item is null)
            {
                return null;
            }
            return item.DataContext as SelectableDigitalSignal;
        }

        private void OnClickTimerElapsed(object sender, EventArgs e)
        {
            // The timer is stopped first so each press produces at most one Tick.
            this.clickTimer.Stop();
            if (!this.isDoubleClick)
            {
                HandleSingleClick();
            }
        }

        private void HandleSingleClick()
        {
            if (!AllowSelection)
            {
                return;
            }
            var e = this.clickEventArgs;
            var context = IOState;
            if (e is null || context is null)
            {
                return;
            }
            var selected = GetDigitalSignal(e);
            if (selected is null)
            {
                return;
            }
            // Only the clicked signal is flipped; Shift has no effect on selection.
            if (this.isControlKeyPressed && AllowMultipleSelections)
            {
                selected.IsSelected = !selected.IsSelected;
                return;
            }
            // Items from all three lists are gathered so that selecting one signal clears the
            // selection in the other lists as well.
            var signals = new List<SelectableDigitalSignal>();
            signals.AddRange(digitalInputSignalList.ItemsSource.OfType<SelectableDigitalSignal>());
            signals.AddRange(digitalOutputSignalList.ItemsSource.OfType<SelectableDigitalSignal>());
            signals.AddRange(softSignalList.ItemsSource.OfType<SelectableDigitalSignal>());
            foreach (var signal in signals)
            {
                signal.IsSelected = signal == selected;
            }
        }


        private void HandleDoubleClick()
        {
            // A double click with Ctrl or Shift held does nothing, so a quick selection gesture
            // does not switch an output.
            if (this.isControlKeyPressed || this.isShiftKeyPressed)
            {
                return;
            }
            var e = this.clickEventArgs;
            var context = IOState;
            if (e is null || context is null)
            {
                return;
            }
            var signal = GetDigitalSignal(e);
            if (signal is null)
            {
                return;
            }
            // The requested state is the opposite of the IsOn value shown at the moment of the
            // second press.
            var targetState = !signal.IsOn;
            context.IOManager.ChangeSignalState(signal.Number, targetState);
        }

        private void ItemsControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.clickEventArgs = e;
            this.isControlKeyPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            this.isShiftKeyPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // For example, a press at 0 ms starts the timer and a press at 200 ms finds it
            // running, so it is handled as a double click. A press at 350 ms comes after the Tick
            // and starts a new single click.
            if (this.clickTimer.IsEnabled)
            {
                this.isDoubleClick = true;
                this.clickTimer.Stop();
                HandleDoubleClick();
                return;
            }
            this.isDoubleClick = false;
            this.clickTimer.Start();
        }


        /// <summary>
        /// A depth-first search that checks each child before that child's subtree, in child index
        /// order, and returns the first element of type T, or null if there is none.
        /// </summary>
        private static T FindVisualChild<T>(Visual visual) where T : Visual
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(visual, i);
                if (child is { })
                {
                    if (child is T value)
                    {
                        return value;
                    }
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild is { })
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

    }

    
}
