/*
 * Combines several working sources into one IsRunning flag that is true when any source is running
 * and false when none are, including when the list is empty. Adding or removing a source, or any
 * source reporting an IsRunning change, raises change notifications for both IsRunning and
 * IsNotRunning. The list is guarded by a lock, while event subscription and notification happen
 * outside it.
 */
using Ralvenia.Common.Core.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Services.Working
{
    public class WorkSourceAggregator:
        NotifierBase,
        IWorkingSource
    {
        #region Private Fields

        private readonly object lockObject;

        private readonly List<IWorkingSource> sources;

        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// Reads the list under the lock, so an add or remove on another thread cannot overlap this
        /// enumeration.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (lockObject)
                {
                    return sources.Any(s => s.IsRunning == true);
                }
            }
        }
        public bool IsNotRunning => !IsRunning;

        #endregion Public Properties

        #region Public Constructors

        public WorkSourceAggregator()
        {
            lockObject = new object();
            sources = new List<IWorkingSource>();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Adding one source twice stores it twice and subscribes twice; each RemoveSource call
        /// then takes away one entry and one subscription.
        /// </summary>
        public void AddSource(IWorkingSource source)
        {
            lock (lockObject)
            {
                sources.Add(source);
            }

            source.PropertyChanged += Source_PropertyChanged;
            OnPropertyChanged(nameof(IsRunning));
            OnPropertyChanged(nameof(IsNotRunning));
        }

        public void RemoveSource(IWorkingSource source)
        {
            lock (lockObject)
            {
                sources.Remove(source);
            }
            source.PropertyChanged -= Source_PropertyChanged;
            OnPropertyChanged(nameof(IsRunning));
            OnPropertyChanged(nameof(IsNotRunning));
        }

        #endregion Public Methods

        #region Private Methods

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relies on sources naming their property IsRunning, the same name nameof yields here;
            // for example, with A idle and B running, B stopping raises both notifications and
            // IsRunning then reads false.
            if (e.PropertyName == nameof(IsRunning))
            {
                OnPropertyChanged(nameof(IsRunning));
                OnPropertyChanged(nameof(IsNotRunning));
            }
        }

        #endregion Private Methods
    }
}
