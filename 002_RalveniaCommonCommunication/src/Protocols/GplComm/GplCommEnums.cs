/*
 * Defines GPL thread states, debugger step kinds and the numbered switches, Thread (0) through
 * ErrorLog (8).
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm
{
    public enum GplThreadState
    {
        Idle, Running, Paused, ThreadError,
        /// <summary>No thread state known, e.g. while no thread is selected.</summary>
        Unknown
    }

    /// <summary>
    /// StepFlags has no Flags attribute, so its values 0 to 4 are single choices, not bits.
    /// </summary>
    public enum StepFlags
    {
        StepNext,
        StepInto,
        StepOver,
        StepOut,
        StepNoError
    }

    public enum Switch
    {
        Thread = 0,
        DIO = 1,
        Break = 2,
        NoBreak = 3,
        SysWatch = 4,
        Variable = 5,
        Stack = 6,
        StartupLog = 7,
        ErrorLog = 8,
    }
}
