/*
 * Shows up to twelve axis labels in a grid. When DataContext becomes a GplJointPosition, the
 * control shows one label per axis, given by its Length, collapses the rest, and rebuilds the grid
 * as one equal star column per axis. Any other DataContext leaves the layout unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    /// <summary>
    /// Interaction logic for GplJointLabelsDisplayControl.xaml
    /// </summary>
    public partial class GplJointLabelsDisplayControl : UserControl
    {
        // The control that contain all the axis (items 1...12 in grid)
        private readonly FrameworkElement[] elements;

        public GplJointLabelsDisplayControl(): base()
        {
            this.InitializeComponent();
            this.elements = new FrameworkElement[]
            {
                this.Label1,
                this.Label2,
                this.Label3,
                this.Label4,
                this.Label5,
                this.Label6,
                this.Label7,
                this.Label8,
                this.Label9,
                this.Label10,
                this.Label11,
                this.Label12
            };
            this.DataContextChanged += GplJointLabelsDisplayControl_DataContextChanged;
        }

        private void GplJointLabelsDisplayControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext type, including null, is ignored, so the previous layout
            // remains.
            if (this.DataContext is GplJointPosition pos)
            {
                var axis_count = pos.Length;

                // With a Length of 4, labels 1 to 4 are visible and 5 to 12 are collapsed.
                for (int i = 0; i < elements.Length; i++)
                {
                    if (i < axis_count)
                    {
                        elements[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        elements[i].Visibility = Visibility.Collapsed;
                    }
                }

                // The columns are cleared and re-added only when their count differs from the axis
                // count, each column taking an equal star share.
                if (this.grid.ColumnDefinitions.Count != pos.Length)
                {
                    this.grid.ColumnDefinitions.Clear();

                    for (int i=0; i<pos.Length; i++)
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
