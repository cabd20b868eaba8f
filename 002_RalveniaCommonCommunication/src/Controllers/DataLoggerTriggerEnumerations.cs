namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Condition that starts the data logger; the codes are those the controller sends. Immediate
    /// (0) compares no data items.
    /// </summary>
    public enum DataLoggerTriggerCondition
    {
        Immediate = 0,
        Equal = 1,
        NotEqual = 2,
        GreaterThan = 3,
        LessThan = 4,
        RisingEdge = 5,
        FallingEdge = 6,
    }

    /// <summary>Whether the log stops after one trigger or restarts after each.</summary>
    public enum DataLoggerTriggerLogMode
    {
        SingleShot = 0,
        Continuous = 1,
    }

    /// <summary>State of the trigger as reported in the data logger status.</summary>
    public enum DataLoggerTriggerState
    {
        NotTriggered = 0,
        Triggered = 1,
        Completed = 2,
    }
}
