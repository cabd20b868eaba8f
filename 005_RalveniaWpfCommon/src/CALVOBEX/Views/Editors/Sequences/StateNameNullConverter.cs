/*
 * Puts a placeholder entry in front of any bound sequence so that a list can offer an empty
 * choice, and turns that placeholder back into null when the selection is written back. The
 * placeholder is dynamic: reading Name gives the converter parameter text, and reading any other
 * member gives another placeholder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    class StateNameNullConverter : IValueConverter
    {
        class EmptyItem : DynamicObject
        {
            private string emptyItemName;

            public EmptyItem(string emptyItemName)
            {
                this.emptyItemName = emptyItemName;
            }

            /// <summary>
            /// Returning true for every member name lets nested property paths on the placeholder
            /// resolve without binding errors.
            /// </summary>
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                if (binder.Name == PropertyName)
                {
                    result = emptyItemName;
                    return true;
                }
                result = new EmptyItem(emptyItemName);
                return true;
            }
        }


        private const string PropertyName = "Name";


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable objects = value as IEnumerable;
            // A null parameter gives the placeholder an empty display name.
            string emptyItemName = parameter?.ToString() ?? string.Empty;

            if (objects != null)
            {
                // OfType skips null elements.
                IEnumerable<object> newItems = objects.OfType<object>();

                // The result is built lazily; for example, two states become three items, with the
                // placeholder first.
                return new object[] { new EmptyItem(emptyItemName) }.Concat(newItems);
            }

            // Values that are not sequences, including null, pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each Convert call creates a new placeholder, so the match is by type, not by
            // reference.
            if (value is EmptyItem)
            {
                return null;
            }
            return value;
        }
    }
}
