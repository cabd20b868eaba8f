/*
 * Lists the ways a controller can run automatically; Unknown is zero and the others count up from
 * one.
 */
namespace Ralvenia.Common.Communication.Controllers
{
    public enum AutoExecutionMode
    {
        Unknown = 0,

        Gpl,
        DigitalInput,
        AnalogInputVelocityControl,
        AnalogInputTorqueControl,
        MasterSlaveMode,
        CanOpenViaNet,
        CanOpenViaSerial
    }
}
