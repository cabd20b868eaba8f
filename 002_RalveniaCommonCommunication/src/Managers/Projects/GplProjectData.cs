using System.Globalization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// One variable of a project data file (frame, location, profile or value). Array elements
    /// share a <see cref="Name"/> and differ by <see cref="Index"/>.
    /// </summary>
    public abstract class GplProjectData : NotifierBase
    {
        private string name;
        private bool isArray;
        private int index;

        /// <summary>The name of the data file the variable belongs to.</summary>
        public string FileName { get; private set; }

        /// <summary>The type name written in the file, e.g. "RefFrame" or "Location".</summary>
        public abstract string TypeName { get; }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.UpdateValue(value, ref this.name, "Name"))
                    this.OnPropertyChanged("ReferenceName");
            }
        }

        public bool IsArray
        {
            get { return this.isArray; }
            set
            {
                if (this.UpdateValue(value, ref this.isArray, "IsArray"))
                    this.OnPropertyChanged("ReferenceName");
            }
        }

        public int Index
        {
            get { return this.index; }
            set
            {
                if (this.UpdateValue(value, ref this.index, "Index"))
                    this.OnPropertyChanged("ReferenceName");
            }
        }

        /// <summary>The name code refers to the variable by: "name" or, for an array element, "name(index)".</summary>
        public string ReferenceName => this.IsArray ? this.Name + "(" + this.Index.ToString(CultureInfo.InvariantCulture) + ")" : this.Name;

        protected GplProjectData(string fileName)
        {
            this.FileName = fileName;
        }

        public override string ToString()
        {
            return this.ReferenceName;
        }
    }
}
