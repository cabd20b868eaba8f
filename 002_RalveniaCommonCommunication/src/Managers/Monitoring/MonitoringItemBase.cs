using System;
using System.Collections.Generic;
using System.Globalization;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Monitoring
{
    /// <summary>
    /// One row of the watch list. It reads its value from the controller by the GPL expression
    /// <see cref="BaseName"/> (a global of the project) and may hold child rows, e.g. the fields
    /// of a profile; only whole top-level items are added to or removed from the manager.
    /// </summary>
    public abstract class MonitoringItemBase : NotifierBase, IGplMonitoringItem
    {
        #region Members

        private readonly object lockObject = new object();
        private readonly List<MonitoringItemBase> items = new List<MonitoringItemBase>();
        private readonly Func<bool> isProjectRunning;

        #endregion

        #region Properties

        protected ILanguageService LanguageService { get; private set; }
        protected ControllerHelper Controller { get; private set; }

        public string ProjectName { get; private set; }

        /// <summary>Asked on every query, so it follows the project for as long as the item lives.</summary>
        public bool IsProjectRunning => this.isProjectRunning();

        /// <summary>The expression sent to the controller, e.g. "prof" or "prof.Speed".</summary>
        public string BaseName { get; private set; }

        public abstract string ValueTypeName { get; }

        /// <summary>The item this one was added to; null for a top-level item.</summary>
        public MonitoringItemBase Parent { get; private set; }

        public MonitoringItemBase[] Items
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.items.ToArray();
                }
            }
        }

        #endregion

        #region Constructor

        protected MonitoringItemBase(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, string baseName)
        {
            this.LanguageService = languageService;
            this.Controller = controller;
            this.isProjectRunning = isProjectRunning;
            this.ProjectName = projectName;
            this.BaseName = baseName;
        }

        #endregion

        #region Public Methods

        public void AddItem(MonitoringItemBase item)
        {
            item.Parent = this;
            lock (this.lockObject)
            {
                this.items.Add(item);
            }
            this.OnPropertyChanged(nameof(Items));
        }

        /// <summary>
        /// Reads this item's value and then its children's from the controller. Nothing is read
        /// while the project is not running, so the last values stay shown.
        /// </summary>
        public void Refresh()
        {
            if (!this.IsProjectRunning)
                return;

            this.OnRefresh();
            foreach (MonitoringItemBase item in this.Items)
            {
                item.Refresh();
            }
        }

        #endregion

        #region Protected Methods

        protected abstract void OnRefresh();

        /// <summary>The expression of a member of this item's variable, e.g. Member("Loc.X") gives "frame.Loc.X".</summary>
        protected string Member(string member)
        {
            return this.BaseName + "." + member;
        }

        /// <summary>The value text of a global (quotes removed); null when the controller cannot read it.</summary>
        protected string ReadText(string expression)
        {
            return this.Controller.GetVariable<string>(expression, this.ProjectName);
        }

        /// <summary>
        /// Reads a number; "True"/"False" give 1/0. Returns false, leaving value 0, when the global
        /// cannot be read as a number.
        /// </summary>
        protected bool TryReadNumber(string expression, out double value)
        {
            value = 0;
            string text = this.ReadText(expression);
            if (text != null && bool.TryParse(text.Trim(), out bool flag))
            {
                value = flag ? 1 : 0;
                return true;
            }
            if (!NumberUtils.IsNumeric(text))
                return false;

            value = text.ConvertToDouble();
            return true;
        }

        /// <summary>Reads X, Y, Z, Yaw, Pitch and Roll of a location expression; null when one cannot be read.</summary>
        protected GplTransform ReadTransform(string expression)
        {
            string[] members = { "X", "Y", "Z", "Yaw", "Pitch", "Roll" };
            double[] values = new double[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                if (!this.TryReadNumber(expression + "." + members[i], out values[i]))
                    return null;
            }
            return new GplTransform(values);
        }

        protected void WriteTransform(string expression, GplTransform transform)
        {
            this.Write(expression + ".X", transform.X);
            this.Write(expression + ".Y", transform.Y);
            this.Write(expression + ".Z", transform.Z);
            this.Write(expression + ".Yaw", transform.Yaw);
            this.Write(expression + ".Pitch", transform.Pitch);
            this.Write(expression + ".Roll", transform.Roll);
        }

        /// <summary>Writes a global of the project; strings are sent quoted.</summary>
        protected void Write<T>(string expression, T value)
        {
            this.Controller.SetVariable(expression, value, this.ProjectName);
        }

        /// <summary>The expression of one element of a GPL indexed property, e.g. Indexed("Angle", 1) gives "Angle(1)".</summary>
        protected static string Indexed(string member, int index)
        {
            return member + "(" + index.ToString(CultureInfo.InvariantCulture) + ")";
        }

        #endregion
    }
}
