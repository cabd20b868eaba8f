namespace Ralvenia.Common.Code.Statements.Definition.Inputs
{
    /// <summary>
    /// Marks a rule attached to an input argument definition that limits the values the argument
    /// may take; the kinds of rule extend this interface.
    /// </summary>
    public interface IInputArgumentConstraint
    {
    }
}
