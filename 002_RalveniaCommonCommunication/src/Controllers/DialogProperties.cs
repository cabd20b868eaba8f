using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>Kind of operator dialog shown by a running program.</summary>
    public enum DialogMode
    {
        None = 0,
        Message = 1,
        ButtonList = 2,
        ParameterEdit = 3,
        SimpleParameterEdit = 4,
    }

    /// <summary>
    /// The operator dialog last read from the controller. Each property raises a change only
    /// when its content differs, so polling does not rebuild an unchanged dialog.
    /// </summary>
    public class DialogProperties : NotifierBase
    {
        private DialogMode mode;
        private string title = string.Empty;
        private string[] buttonLabels = new string[0];
        private string[] fieldLabels = new string[0];
        private string[] fieldValues = new string[0];

        public DialogMode Mode
        {
            get { return this.mode; }
            private set { this.UpdateValue(value, ref this.mode, "Mode"); }
        }

        public string Title
        {
            get { return this.title; }
            private set { this.UpdateValue(value, ref this.title, "Title"); }
        }

        public string[] ButtonLabels => this.buttonLabels;

        public string[] FieldLabels => this.fieldLabels;

        public string[] FieldValues => this.fieldValues;

        /// <summary>Sets the value of one field (0 based) without raising a change.</summary>
        public void SetField(int index, string value)
        {
            if (index >= 0 && index < this.fieldValues.Length)
                this.fieldValues[index] = value;
        }

        public void Update(DialogMode mode, string title, string[] buttonLabels, string[] fieldLabels, string[] fieldValues)
        {
            this.Title = title;
            if (SetArray(ref this.buttonLabels, buttonLabels))
                this.OnPropertyChanged("ButtonLabels");
            // Both field arrays are set before either change is raised, as the values are read for each label.
            bool labelsChanged = SetArray(ref this.fieldLabels, fieldLabels);
            bool valuesChanged = SetArray(ref this.fieldValues, fieldValues);
            if (labelsChanged)
                this.OnPropertyChanged("FieldLabels");
            if (valuesChanged)
                this.OnPropertyChanged("FieldValues");
            this.Mode = mode;
        }

        /// <summary>Empties the dialog, which hides it.</summary>
        public void Clear()
        {
            this.Update(DialogMode.None, string.Empty, new string[0], new string[0], new string[0]);
        }

        /// <summary>Replaces the array when its content differs; returns whether it did.</summary>
        private bool SetArray(ref string[] field, string[] value)
        {
            if (field.SequenceEqual(value))
                return false;
            field = value;
            return true;
        }
    }
}
