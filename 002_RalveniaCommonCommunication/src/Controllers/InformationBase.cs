using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Information about a topic. This is the base class for specialized classes like <see cref="DigitalIOInformation"/> or <see cref="OperationInformation"/>.
    /// </summary>
    public class InformationBase
    {
        /// <summary>
        /// Gets a handle to current connection.
        /// </summary>
        protected Communications Handle { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationBase"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        public InformationBase(Communications handle)
        {
            // Every derived information class sends its reads and writes through this one
            // connection.
            Handle = handle;
        }
    }
}
