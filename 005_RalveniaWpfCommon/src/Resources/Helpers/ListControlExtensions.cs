/*
 * Adds a SelectedItems attached property that mirrors a ListView's or DataGrid's selection changes
 * into a bound IList. Setting the property attaches one SelectionChanged handler, and setting it
 * to null detaches it. The handler removes deselected items from the list and adds newly selected
 * ones. For a DataGrid, an item is added only when the list is an ObservableCollection<T> or
 * ExtendedObservableCollection<T> whose T accepts the item. Only selection changes made after
 * attaching are copied; the selection already present is not.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public static class ListControlExtensions
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(ListControlExtensions),
                new PropertyMetadata(null, OnSelectedItemsChanged));

        public static void SetSelectedItems(DependencyObject element, IList value)
        {
            element.SetValue(SelectedItemsProperty, value);
        }

        public static IList GetSelectedItems(DependencyObject element)
        {
            return (IList)element.GetValue(SelectedItemsProperty);
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                // The handler is removed before it is added, so setting the property again does
                // not subscribe twice.
                listView.SelectionChanged -= ListView_SelectionChanged;

                if (e.NewValue != null)
                {
                    listView.SelectionChanged += ListView_SelectionChanged;
                }
            }

            if (d is DataGrid dataGrid)
            {
                dataGrid.SelectionChanged -= ListView_SelectionChanged;

                if (e.NewValue != null)
                {
                    dataGrid.SelectionChanged += ListView_SelectionChanged;
                }
            }
        }

        private static void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so one raised by a nested selector can bubble up
            // to this control. Only events raised by the control itself are mirrored.
            if (!ReferenceEquals(e.OriginalSource, sender))
            {
                return;
            }

            if (sender is ListView listView)
            {
                var list = GetSelectedItems(listView);

                foreach (var item in e.RemovedItems)
                {
                    list.Remove(item);
                }

                // For a ListView, items are added without any type check.
                foreach (var item in e.AddedItems)
                {
                    list.Add(item);
                }

                return;
            }

            if (sender is DataGrid dataGrid)
            {
                var list = GetSelectedItems(dataGrid);

                foreach (var item in e.RemovedItems)
                {
                    list.Remove(item);
                }

                // For a DataGrid, null items and items whose type does not fit the list are
                // skipped.
                foreach (var item in e.AddedItems)
                {
                    var type = item?.GetType();
                    if (type != null)
                    {
                        if (CanHoldType(list, type))
                        {
                            list.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the collection can hold an item of a certain type.
        /// </summary>
        private static bool CanHoldType(object collection, Type type)
        {
            // Only the exact generic definitions ObservableCollection<> and
            // ExtendedObservableCollection<> are recognized. A non-generic class derived from one
            // of them, or any other IList, returns false, so nothing is added to it.
            var collectionType = collection.GetType();
            
            // If it's a generic collection, get the type as argument. Else we lose all possibilities to figure out the type.
            if (collectionType.IsGenericType)
            {
                if (collectionType.GetGenericTypeDefinition() == typeof(ObservableCollection<>) ||
                    collectionType.GetGenericTypeDefinition() == typeof(ExtendedObservableCollection<>))
                {
                    return collectionType.GetGenericArguments()[0].IsAssignableFrom(type);
                }
            }

            return false;
        }
    }
}
