/*
 * Exception with no message of its own that carries a ProtectionFailureCode fixed at construction.
 */
using System;

namespace Ralvenia.Common.Core.Protection
{
    public class ProtectionException : Exception
    {
        public ProtectionFailureCode Code
        {
            get;
            private set;
        }

        public ProtectionException(ProtectionFailureCode code)
            : base()
        {
            Code = code;
        }
    }
}
