using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// Base class for objects that tell bound views when one of their properties changes.
    /// </summary>
    public abstract class NotifierBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property (the calling member by default).
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the field. Returns
        /// whether the value changed.
        /// </summary>
        protected bool UpdateValue<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Replaces the list's items with the values (none for null) and raises PropertyChanged
        /// when they differ in count, order or value. Returns whether the list changed.
        /// </summary>
        protected bool UpdateList<T>(IEnumerable<T> values, IList<T> list, [CallerMemberName] string propertyName = null)
        {
            List<T> newItems = new List<T>(values ?? new T[0]);
            if (newItems.SequenceEqual(list))
            {
                return false;
            }

            list.Clear();
            foreach (T item in newItems)
            {
                list.Add(item);
            }
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Polls the condition every 50 ms until it holds or timeout ms have passed. Returns
        /// whether it held.
        /// </summary>
        protected bool Wait(Func<bool> condition, int timeout)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds >= timeout)
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            return true;
        }
    }
}
