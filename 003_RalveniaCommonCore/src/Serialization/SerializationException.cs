/*
 * Exception that Serializer throws when reading text fails; its SerializationErrorCodes value
 * tells which read step failed.
 */
using System;

namespace Ralvenia.Common.Core.Serialization
{
    public class SerializationException : Exception
    {
        public SerializationErrorCodes ErrorCode
        {
            get;
            private set;
        }

        public SerializationException(SerializationErrorCodes errorCode)
            : base()
        {
            ErrorCode = errorCode;
        }
    }
}
