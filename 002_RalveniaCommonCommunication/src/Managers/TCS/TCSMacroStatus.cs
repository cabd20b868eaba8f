/*
 * Lists macro recording states: Idle, Recording and Paused.
 */
namespace Ralvenia.Common.Communication.Managers.TCS
{
    public enum TCSMacroStatus
    {
        Idle, Recording, Paused
    }
}
