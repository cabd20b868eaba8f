/*
 * Declares service initialization at an IP address and a Close call.
 */
namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public interface IPVProjectInitializer
    {
        void InitializeService(string ipAddress);

        void Close();
    }
}
