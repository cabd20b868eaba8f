/*
 * A user control that edits an Int32 bit mask of LocationConfiguration flags with seven check
 * boxes. Value is a dependency property that binds two-way by default, and each change to it
 * refreshes every box through ValuePropertyChanged. The Checked and Unchecked handlers add or
 * remove bits, and the Lefty/Righty, Above/Below and Flip/NoFlip pairs exclude each other:
 * checking one clears its partner's bit, and the refresh then unchecks the partner's box. Single
 * has no partner.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

using Ralvenia.Common.Communication.Managers.Projects.Variables;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects
{
    public partial class LocationConfigurationEditor : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Default 0, so no box is checked until a value arrives.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(Int32),
            typeof(LocationConfigurationEditor),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        #endregion

        #region Public Properties

        public Int32 Value
        {
            get { return (Int32)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // Setting through this CLR wrapper, as the handlers do, also pushes the new mask
                // to the binding source at once. Bindings that set the dependency property
                // directly skip this line.
                GetBindingExpression(ValueProperty)?.UpdateSource();
            }
        }

        #endregion

        #region Constructor

        public LocationConfigurationEditor()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Setting IsChecked raises the matching Checked or Unchecked handler again. The IsBitSet
        /// guards in AddValue and RemoveValue make that call a no-op when the bit already matches.
        /// </summary>
        private void UpdateCheckboxes()
        {
            checkBoxLefty.IsChecked = IsBitSet(LocationConfiguration.Lefty);
            checkBoxRighty.IsChecked = IsBitSet(LocationConfiguration.Righty);
            checkBoxAbove.IsChecked = IsBitSet(LocationConfiguration.Above);
            checkBoxBelow.IsChecked = IsBitSet(LocationConfiguration.Below);
            checkBoxFlip.IsChecked = IsBitSet(LocationConfiguration.Flip);
            checkBoxNoFlip.IsChecked = IsBitSet(LocationConfiguration.NoFlip);
            checkBoxSingle.IsChecked = IsBitSet(LocationConfiguration.Single);
        }

        private Boolean IsBitSet(LocationConfiguration configuration)
        {
            Int32 value = (Int32)configuration;
            // True only when every bit of the flag is set. For example, with Value 5 a flag of 4
            // gives 5 & 4 = 4, so true, and a flag of 2 gives 0, so false.
            return (Value & value) == value;
        }

        private void RemoveValue(LocationConfiguration configuration)
        {
            if (IsBitSet(configuration))
            {
                // Subtraction clears the bit only because of the guard above. Without it, 5 - 2 =
                // 3 would clear bit 4 and set bit 2.
                Value -= (Int32)configuration;
            }
        }

        private void AddValue(LocationConfiguration configuration)
        {
            if (!IsBitSet(configuration))
            {
                // Addition sets the bit only because of the guard. Without it, adding 4 to 5 would
                // give 9 instead of leaving 5.
                Value += (Int32)configuration;
            }
        }

        #endregion

        #region Event Handlers

        private void checkBoxLefty_Checked(object sender, RoutedEventArgs e)
        {
            // Add comes before Remove. If Righty was set, removing it changes Value, and the
            // refresh unchecks the Righty box, whose handler then finds the bit already clear.
            AddValue(LocationConfiguration.Lefty);
            RemoveValue(LocationConfiguration.Righty);
        }

        private void checkBoxLefty_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Lefty);
        }

        private void checkBoxRighty_Checked(object sender, RoutedEventArgs e)
        {
            AddValue(LocationConfiguration.Righty);
            RemoveValue(LocationConfiguration.Lefty);
        }

        private void checkBoxRighty_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Righty);
        }

        private void checkBoxAbove_Checked(object sender, RoutedEventArgs e)
        {
            AddValue(LocationConfiguration.Above);
            RemoveValue(LocationConfiguration.Below);
        }

        private void checkBoxAbove_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Above);
        }

        private void checkBoxBelow_Checked(object sender, RoutedEventArgs e)
        {
            AddValue(LocationConfiguration.Below);
            RemoveValue(LocationConfiguration.Above);
        }

        private void checkBoxBelow_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Below);
        }

        private void checkBoxFlip_Checked(object sender, RoutedEventArgs e)
        {
            AddValue(LocationConfiguration.Flip);
            RemoveValue(LocationConfiguration.NoFlip);
        }

        private void checkBoxFlip_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Flip);
        }

        private void checkBoxNoFlip_Checked(object sender, RoutedEventArgs e)
        {
            AddValue(LocationConfiguration.NoFlip);
            RemoveValue(LocationConfiguration.Flip);
        }

        private void checkBoxNoFlip_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.NoFlip);
        }

        private void checkBoxSingle_Checked(object sender, RoutedEventArgs e)
        {
            // Single has no opposing flag, so checking it changes only its own bit.
            AddValue(LocationConfiguration.Single);
        }

        private void checkBoxSingle_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveValue(LocationConfiguration.Single);
        }

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback for every Value change, whether it comes from a binding or from a
            // handler here.
            LocationConfigurationEditor control = (LocationConfigurationEditor)d;
            control.UpdateCheckboxes();
        }

        #endregion
    }
}
