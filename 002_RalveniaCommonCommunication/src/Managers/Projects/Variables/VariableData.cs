/*
 * Abstract project data type whose subclasses must parse their value from a string.
 */
namespace Ralvenia.Common.Communication.Managers.Projects.Variables {
    public abstract class VariableData : GplProjectData {
        public VariableData(string fileName) : base(fileName) {}

        public abstract void ParseValue(string value);
    }
}
