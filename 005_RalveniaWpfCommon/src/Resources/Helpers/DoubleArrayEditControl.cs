/*
 * A text box for editing a list of doubles. Value is shown as text: each element is formatted with
 * FormatString in the invariant culture, and elements are joined by Separator plus
 * IntraElementSpacing spaces. The typed text is parsed back into a new double[] and committed to
 * Value on Return, on focus loss, or before Tab moves between elements. Committing sets Value,
 * which raises ValuePropertyChanged and rewrites Text in normalized form. Changing Separator,
 * FormatString or IntraElementSpacing also re-renders Text from Value, so typing that has not been
 * committed is replaced.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public class DoubleArrayEditControl : TextBox
    {
        /// <summary>
        /// The default is an empty double[], and the property binds two-way. Any new list instance
        /// fires ValuePropertyChanged, which rewrites Text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(IList<double>), typeof(DoubleArrayEditControl), new FrameworkPropertyMetadata(new double[0], FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleArrayEditControl control = (DoubleArrayEditControl)d;
            // Accepts any IList<double>; a null value is shown as an empty list.
            control.Text = control.Format((IList<double>)e.NewValue);
        }

        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register("Separator", typeof(string), typeof(DoubleArrayEditControl), new FrameworkPropertyMetadata(",", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ReformatOnPropertyChanged));

        /// <summary>
        /// Used by Separator, FormatString and IntraElementSpacing. It rebuilds Text from the
        /// current Value and drops any uncommitted typing.
        /// </summary>
        private static void ReformatOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleArrayEditControl control = (DoubleArrayEditControl)d;
            control.Text = control.Format(control.Value);
        }

        public IList<double> Value
        {
            get { return (IList<double>)GetValue(ValueProperty); }
            // After SetValue, the setter pushes the value to the bound source at once, without
            // waiting for the binding's update trigger. Separator, FormatString and
            // IntraElementSpacing follow the same pattern.
            set
            {
                SetValue(ValueProperty, value);
                GetBindingExpression(ValueProperty)?.UpdateSource();
            }
        }

        public string Separator
        {
            get { return (string)GetValue(SeparatorProperty); }
            set
            {
                SetValue(SeparatorProperty, value);
                GetBindingExpression(SeparatorProperty)?.UpdateSource();
            }
        }

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(DoubleArrayEditControl), new FrameworkPropertyMetadata("F3", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ReformatOnPropertyChanged));

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set
            {
                SetValue(FormatStringProperty, value);
                GetBindingExpression(FormatStringProperty)?.UpdateSource();
            }
        }

        public static readonly DependencyProperty IntraElementSpacingProperty = DependencyProperty.Register("IntraElementSpacing", typeof(int), typeof(DoubleArrayEditControl), new FrameworkPropertyMetadata(3, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ReformatOnPropertyChanged));

        public int IntraElementSpacing
        {
            get { return (int)GetValue(IntraElementSpacingProperty); }
            set
            {
                SetValue(IntraElementSpacingProperty, value);
                GetBindingExpression(IntraElementSpacingProperty)?.UpdateSource();
            }
        }

        /// <summary>
        /// A null or empty list gives "". The separator and the spaces are added only between
        /// elements, never after the last one.
        /// </summary>
        private string Format(IList<double> items)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < (items?.Count ?? 0); i++)
            {
                // FormatString is applied per element using the invariant culture, so the decimal
                // point is always '.'. With the defaults "F3", "," and 3 spaces, {1.5, -2} becomes
                // "1.500,   -2.000".
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0:" + FormatString + "}", items[i]);
                if (i < items.Count - 1)
                {
                    builder.Append(Separator);
                    for (int j = 0; j < IntraElementSpacing; j++)
                    {
                        builder.Append(" ");
                    }
                }
            }
            return builder.ToString();
        }

        private IList<double> FormatBack(string text)
        {
            // A null or empty Separator falls back to a single space, so the text can still be
            // split.
            string separator = GetSeparatorText();

            // Empty pieces are dropped, and so is any piece double.TryParse rejects. With
            // separator ",", the text "1.5,,x, 2" gives {1.5, 2}.
            string[] elements = text.Split(new string[] { separator }, System.StringSplitOptions.RemoveEmptyEntries);
            List<double> list = new List<double>();
            foreach (string element in elements)
            {
                double result;
                // NumberStyles.Any allows leading and trailing whitespace, so the spaces that
                // IntraElementSpacing puts before each element do not stop it from parsing.
                if (double.TryParse(element, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    list.Add(result);
                }
            }

            // Returns a double[].
            return list.ToArray();
        }


        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // The text is committed before the base TextBox handles the focus loss.
            UpdateArray();
            base.OnLostFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return commits the text and is marked handled, so the TextBox does not also process
            // the key.
            if (e.Key == Key.Return)
            {
                UpdateArray();
                e.Handled = true;
            }
            if (e.Key == Key.Tab)
            {
                // Tab is marked handled only when ProcessTab moved the caret. Otherwise normal
                // focus navigation takes over.
                bool goBack = e.KeyboardDevice.IsKeyDown(Key.LeftShift) || e.KeyboardDevice.IsKeyDown(Key.RightShift);
                e.Handled = ProcessTab(goBack);
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Returns false when the caret is at the start with Shift+Tab or at the end with Tab,
        /// which lets focus leave the control. Otherwise it commits any edits and moves the caret
        /// to the previous or next element start, selects that element, and returns true.
        /// </summary>
        private bool ProcessTab(bool isBackShift)
        {
            // We don't want to do anything when tabbing at the end on the left and right side.
            if ((CaretIndex == 0 && isBackShift) || (CaretIndex == Text.Length && !isBackShift))
            {
                return false;
            }

            // In case modifications have been made to the text, update and restore previous caret position
            if (this.Format(Value) != this.Text)
            {
                var currentCaretIndex = CaretIndex;
                // UpdateArray may replace Text, which moves the caret. Saving the caret first
                // keeps the search relative to where the user was.
                this.UpdateArray();
                CaretIndex = currentCaretIndex;
            }

            // Find element positions, find forwards or backwards from the caret where the next element start.
            var elementStartingPositions = GetElementStartingPositions();
            int newCaretIndex;

            // Backward search goes to the nearest start before the caret, or 0 if there is none.
            // In "1.500,   -2.000" the starts are {0, 9}, so a caret at 9 moves to 0.
            if (isBackShift)
            {
                newCaretIndex = 0;
                for (var i = elementStartingPositions.Length - 1; i >= 0; i--)
                {
                    if (elementStartingPositions[i] < CaretIndex)
                    {
                        newCaretIndex = elementStartingPositions[i];
                        break;
                    }
                }
            }
            else
            {
                // Forward search goes to the nearest start after the caret, or Text.Length if
                // there is none. A caret at 2 moves to 9.
                newCaretIndex = Text.Length;
                for (var i = 0; i < elementStartingPositions.Length; i++)
                {
                    if (elementStartingPositions[i] > CaretIndex)
                    {
                        newCaretIndex = elementStartingPositions[i];
                        break;
                    }
                }
            }
            
            // Set location and select element.
            CaretIndex = newCaretIndex;
            SelectElement();
            
            return true;
        }

        private string GetSeparatorText()
        {
            var separator = Separator;
            if (string.IsNullOrEmpty(separator))
            {
                separator = " ";
            }

            return separator;
        }

        /// <summary>
        /// Find element starting point position.
        /// </summary>
        /// <returns></returns>
        private int[] GetElementStartingPositions()
        {
            var startPos = new List<int>();
            var elementFoundAtStart = false;
            
            for (var i = 0; i < Text.Length; i++)
            {
                if (elementFoundAtStart && Text[i] == ' ')
                {
                    elementFoundAtStart = false;
                }
                else if (!elementFoundAtStart && Text[i] != ' ')
                {
                    elementFoundAtStart = true;
                    startPos.Add(i);
                }
            }
            return startPos.ToArray();
        }

        /// <summary>
        /// Select the element at the caret position.
        /// </summary>
        private void SelectElement()
        {
            var end = Text.Length;
            for (int i = CaretIndex + 1; i < Text.Length; i++)
            {
                if (Text[i] == ' ')
                {
                    end = i;
                    break;
                }
            }

            if (end > CaretIndex)
            {
                SelectionStart = CaretIndex;
                SelectionLength = end - SelectionStart;
            }
        }

        /// <summary>
        /// The current Value and the parsed text are compared in their formatted forms. An edit
        /// that only changes spelling, such as "1.5" for 1.500, leaves Value untouched, and Text
        /// keeps what the user typed.
        /// </summary>
        private void UpdateArray()
        {
            var formattedValue = this.Format(this.Value);
            var formattedText = this.Format(this.FormatBack(this.Text));
            if (formattedValue == formattedText)
            {
                return;
            }

            // The text is parsed again here. The new array fires ValuePropertyChanged, which
            // replaces Text with its normalized form.
            this.Value = FormatBack(this.Text);
        }
    }
}
