/*
 * Abstract two-way mapping between an argument's values and the display strings offered in a
 * selection list, plus a default value.
 */
namespace Ralvenia.Common.Code.Statements.Definition.Inputs
{
    public abstract class InputArgumentSelectionListBase
    {
        #region Methods
        public abstract object GetDefaultValue();
        public abstract string[] GetDisplayList();
        public abstract string GetDisplay(object dataValue);
        public abstract object GetValue(string display);
        #endregion
    }
}
