/*
 * A TextBox that shows a double Value with as many decimal places as fit its current width, kept
 * between MinimumDecimalPlaces and MaximumDecimalPlaces. On each size change it measures the
 * formatted value at falling precision, stores the first width that fits in DecimalPlaces and
 * rewrites Text. A change of Value rewrites Text with the current DecimalPlaces. Edits flow back
 * to Value only when focus is lost, and only when the text parses as a double.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class DynamicDecimalTextBox : TextBox
    {
        /// <summary>
        /// Binds two-way by default, so a parsed edit reaches the bound source. The change callback
        /// reformats Text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                                                                                      nameof(Value),
                                                                                      typeof(double),
                                                                                      typeof(DynamicDecimalTextBox),
                                                                                      new FrameworkPropertyMetadata(
                                                                                          default(double),
                                                                                          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                          OnValueChanged));

        public static readonly DependencyProperty MinimumDecimalPlacesProperty = DependencyProperty.Register(
                                                                                    nameof(MinimumDecimalPlaces),
                                                                                    typeof(int),
                                                                                    typeof(DynamicDecimalTextBox),
                                                                                    new PropertyMetadata(1));

        public static readonly DependencyProperty MaximumDecimalPlacesProperty = DependencyProperty.Register(
                                                                                    nameof(MaximumDecimalPlaces),
                                                                                    typeof(int),
                                                                                    typeof(DynamicDecimalTextBox),
                                                                                    new PropertyMetadata(3));

        /// <summary>
        /// Overwritten on every size change, so a value set from outside only lasts until the next
        /// resize.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register(
                                                                                    nameof(DecimalPlaces),
                                                                                    typeof(int),
                                                                                    typeof(DynamicDecimalTextBox),
                                                                                    new PropertyMetadata(2));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        public int MinimumDecimalPlaces
        {
            get => (int)GetValue(MinimumDecimalPlacesProperty);
            set => SetValue(MinimumDecimalPlacesProperty, value);
        }

        public int MaximumDecimalPlaces
        {
            get => (int)GetValue(MaximumDecimalPlacesProperty);
            set => SetValue(MaximumDecimalPlacesProperty, value);
        }

        public DynamicDecimalTextBox()
        {
            SizeChanged += OnSizeChanged;

            // Typed text is only pushed into Value here, not on each keystroke.
            LostFocus += (s, e) =>
            {
                UpdateBinding();
            };
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DynamicDecimalTextBox)?.UpdateText();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double maxWidth = e.NewSize.Width;
            // Used when no precision fits, and also when Minimum exceeds Maximum, because the loop
            // then never runs.
            int optimalDecimalPlaces = MinimumDecimalPlaces;

            // Goes from most to fewest decimals, so the widest precision that fits wins. Example:
            // min 1, max 3, Value 12.3456 tries "12.346", then "12.35", then "12.3". If only the
            // last fits, DecimalPlaces becomes 1.
            for (int i = MaximumDecimalPlaces; i >= MinimumDecimalPlaces; i--)
            {
                // A "." is added on each side, so the measured string is wider than the digits
                // alone. Both ToString and MeasureString use the current culture.
                Size textSize = MeasureString("." + Value.ToString(string.Format("F{0}", i)) + ".", this.FontFamily, this.FontSize, this.FontStyle, this.FontWeight, this.FontStretch, this);

                // Compared against the full new width of the control. Borders and padding are not
                // subtracted.
                if (textSize.Width < maxWidth)
                {
                    optimalDecimalPlaces = i;
                    break;
                }
            }

            this.DecimalPlaces = optimalDecimalPlaces;

            UpdateText();
        }

        private void UpdateText()
        {
            // The "F" format rounds to DecimalPlaces digits and uses the current culture's decimal
            // separator.
            this.Text = Value.ToString(string.Format("F{0}", DecimalPlaces));
        }

        private void UpdateBinding()
        {
            // Parses with the current culture. Text that fails to parse leaves Value unchanged. If
            // the parsed number equals the current Value, no change callback fires and Text stays
            // as typed.
            if (double.TryParse(Text, out var val))
            {
                Value = val;
            }
        }

        private static Size MeasureString(string text, FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, Visual visual)
        {
            // Used as FormattedText's pixelsPerDip. M11 is the horizontal device-pixel-per-DIP
            // factor, 1.0 at 96 DPI.
            double dpi = GetDpi(visual);

            var formattedText = new FormattedText(
                                    text,
                                    System.Globalization.CultureInfo.CurrentCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                                    fontSize,
                                    Brushes.Black,
                                    dpi);

            return new Size(formattedText.Width, formattedText.Height);
        }

        private static double GetDpi(Visual visual)
        {
            // Falls back to 1.0 when the control is not yet attached to a PresentationSource, for
            // example before it is shown.
            return PresentationSource.FromVisual(visual)?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
        }
    }
}
