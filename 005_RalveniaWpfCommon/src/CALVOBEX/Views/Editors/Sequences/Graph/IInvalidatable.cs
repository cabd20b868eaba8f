/*
 * Declares one parameterless Invalidate method that implementers must provide.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Graph
{
    internal interface IInvalidatable
    {
        void Invalidate();
    }
}
