/*
 * Describes one statement output by identifier, display text and data type, and reports whether
 * that type counts as numeric.
 */
using System;

namespace Ralvenia.Common.Code.Statements.Definition.Outputs
{
    public class OutputArgumentDefinition
    {
        #region Properties
        public string Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public Type DataType { get; private set; }
        public bool IsNumeric
        {
            get
            {
                // Only exact double, int and float match. Other numeric types such as long or
                // decimal, and nullable forms, give false.
                return DataType == typeof(double)
                        || DataType == typeof(int)
                        || DataType == typeof(float);
            }
        }
        #endregion

        #region Constructors
        public OutputArgumentDefinition(string identifier, string displayName, string description, Type dataType)
        {
            Identifier = identifier;
            DisplayName = displayName;
            Description = description;
            DataType = dataType;
        }
        #endregion
    }
}
