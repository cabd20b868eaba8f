/*
 * A text box for editing a list of integers as comma-separated text with no spaces. Return or
 * focus loss parses the text and always assigns a new int[] to Value. ValuePropertyChanged then
 * reformats Text from that array.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public class In32ArrayEditControl : TextBox
    {
        /// <summary>
        /// The default is an empty int[], and the property binds two-way.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(IList<int>), typeof(In32ArrayEditControl), new FrameworkPropertyMetadata(new int[0], FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            In32ArrayEditControl control = (In32ArrayEditControl)d;
            // Accepts any IList<int>; null is shown as empty text.
            control.Text = control.Format((IList<int>)e.NewValue ?? new int[0]);
        }

        public IList<int> Value
        {
            get { return (IList<int>)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // After SetValue, the value is pushed to the bound source immediately.
                GetBindingExpression(ValueProperty)?.UpdateSource();
            }
        }

        private string Format(IList<int> items)
        {
            StringBuilder builder = new StringBuilder();
            // Elements are joined by "," only, with no trailing comma. An empty list gives "".
            for (int i = 0; i < items.Count; i++)
            {
                builder.Append(items[i]);
                if (i < items.Count - 1)
                {
                    builder.Append(",");
                }
            }
            return builder.ToString();
        }

        private IList<int> FormatBack(string text)
        {
            // The text is split on ',' only, and empty pieces are dropped.
            string[] elements = text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            List<int> list = new List<int>();
            foreach (string element in elements)
            {
                double result;
                // Each piece is parsed as a double in the current culture and truncated toward
                // zero by the cast, so "2.9" becomes 2 and "-2.9" becomes -2 where '.' is the
                // decimal point. Pieces that fail to parse are skipped.
                if (double.TryParse(element, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
                {
                    list.Add((int) result);
                }
            }

            return list.ToArray();
        }


        protected override void OnLostFocus(RoutedEventArgs e)
        {
            UpdateArray();
            base.OnLostFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UpdateArray();
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void UpdateArray()
        {
            // Value is assigned on every commit, even when nothing changed. For example, "1,
            // 2.9,x" becomes {1, 2}, and Text is then shown as "1,2".
            this.Value = FormatBack(this.Text);
        }
    }
}
