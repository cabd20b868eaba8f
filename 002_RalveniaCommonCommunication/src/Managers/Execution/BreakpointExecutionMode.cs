/*
 * Lists breakpoint execution modes: Standard (0), Custom (1) and Any (2).
 */
namespace Ralvenia.Common.Communication.Managers.Execution
{
    public enum BreakpointExecutionMode
    {
        Standard, Custom, Any
    }
}
