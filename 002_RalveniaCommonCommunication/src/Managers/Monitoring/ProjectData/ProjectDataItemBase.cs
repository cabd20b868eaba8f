using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// A watched variable of a project data file. <see cref="BindingValue"/> holds the value last
    /// read from the controller (at first the value stored in the file); setting it writes the
    /// new value to the controller.
    /// </summary>
    public abstract class ProjectDataItemBase<TData, TValue> : MonitoringItemBase, IGplProjectDataMonitoringItem
        where TData : GplProjectData
    {
        #region Members

        private TValue bindingValue;

        #endregion

        #region Properties

        public TData Data { get; private set; }
        public GplProjectData DataHandle => this.Data;
        public string FileName => this.Data.FileName;

        public TValue BindingValue
        {
            get { return this.bindingValue; }
            set
            {
                this.WriteValue(value);
                this.UpdateValue(value, ref this.bindingValue);
            }
        }

        #endregion

        #region Constructor

        protected ProjectDataItemBase(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, TData data, string member, TValue initialValue)
            : base(languageService, controller, isProjectRunning, projectName, member == null ? data.ReferenceName : data.ReferenceName + "." + member)
        {
            this.Data = data;
            this.bindingValue = initialValue;
        }

        #endregion

        #region Value Access

        /// <summary>Reads the value from the controller; false when it cannot be read.</summary>
        protected abstract bool TryReadValue(out TValue value);

        protected abstract void WriteValue(TValue value);

        /// <summary>A value that cannot be read leaves the last one in place.</summary>
        protected override void OnRefresh()
        {
            if (this.TryReadValue(out TValue value))
                this.UpdateValue(value, ref this.bindingValue, nameof(BindingValue));
        }

        #endregion
    }
}
