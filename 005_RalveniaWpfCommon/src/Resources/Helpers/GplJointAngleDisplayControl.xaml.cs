/*
 * Shows up to twelve joint-angle cells, each wrapped in a Border. Whenever DataContext changes,
 * the control reads it as a double[], either directly or through the TypeConverter of the
 * DataContext's type. It then shows one cell per value, collapses the rest, and rebuilds the grid
 * as one equal star column per value. IsReadOnly is copied onto all twelve text boxes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Interaction logic for GplJointAngleDisplayControl.xaml
    /// </summary>
    public partial class GplJointAngleDisplayControl : UserControl
    {
        // The control that contain all the axis (items 1...12 in grid)
        private readonly FrameworkElement[] elements;

        #region EditMode
        /// <summary>
        /// The callback runs only when the value changes. Until then, the text boxes keep the
        /// read-only state set in XAML.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GplJointAngleDisplayControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsReadOnlyPropertyChanged));

        private static void IsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (GplJointAngleDisplayControl) d;
            var isReadOnly = (bool) e.NewValue;
            control.textBox1.IsReadOnly = isReadOnly;
            control.textBox2.IsReadOnly = isReadOnly;
            control.textBox3.IsReadOnly = isReadOnly;
            control.textBox4.IsReadOnly = isReadOnly;
            control.textBox5.IsReadOnly = isReadOnly;
            control.textBox6.IsReadOnly = isReadOnly;
            control.textBox7.IsReadOnly = isReadOnly;
            control.textBox8.IsReadOnly = isReadOnly;
            control.textBox9.IsReadOnly = isReadOnly;
            control.textBox10.IsReadOnly = isReadOnly;
            control.textBox11.IsReadOnly = isReadOnly;
            control.textBox12.IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set
            {
                SetValue(IsReadOnlyProperty, value);
                GetBindingExpression(IsReadOnlyProperty)?.UpdateSource();
            }
        }

        #endregion


        public GplJointAngleDisplayControl(): base()
        {
            this.InitializeComponent();
            // The order of this array matches the grid columns: index i is cell i+1.
            this.elements = new FrameworkElement[]
            {
                this.Border1,
                this.Border2,
                this.Border3,
                this.Border4,
                this.Border5,
                this.Border6,
                this.Border7,
                this.Border8,
                this.Border9,
                this.Border10,
                this.Border11,
                this.Border12
            };
            this.DataContextChanged += GplJointAngleDisplayControl_DataContextChanged;
        }

        private void GplJointAngleDisplayControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A double[] is used directly. Any other non-null DataContext is converted only if its
            // TypeConverter reports that it can convert to double[].
            double[] values = this.DataContext as double[];

            if (values == null)
            {
                var sourceType = this.DataContext?.GetType();
                if (sourceType != null)
                {
                    var converter = TypeDescriptor.GetConverter(sourceType);
                    if (converter != null)
                    {
                        if (converter.CanConvertTo(typeof(double[])))
                        {
                            values = (double[])converter.ConvertTo(this.DataContext, typeof(double[]));
                        }
                    }
                }
            }

            // If no array is obtained, for example with a null DataContext, the previous
            // visibility and columns stay as they were.
            if (values != null)
            {
                // With 6 values, cells 1 to 6 are visible and 7 to 12 are collapsed. With more
                // than 12 values, all twelve cells are shown.
                for (int i = 0; i < elements.Length; i++)
                {
                    if (i < values.Length)
                    {
                        elements[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        elements[i].Visibility = Visibility.Collapsed;
                    }
                }

                // The columns are rebuilt only when the count differs. The count follows
                // values.Length, even beyond twelve.
                if (this.grid.ColumnDefinitions.Count != values.Length)
                {
                    this.grid.ColumnDefinitions.Clear();

                    for (int i=0; i<values.Length; i++)
                    {
                        var newColumnDefinition = new ColumnDefinition();
                        newColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
                        this.grid.ColumnDefinitions.Add(newColumnDefinition);
                    }
                }
            }


        }
    }
}
