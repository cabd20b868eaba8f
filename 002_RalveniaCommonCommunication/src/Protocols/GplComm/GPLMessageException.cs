/*
 * An ApplicationException that records whether a GPL message failed by timeout or by format,
 * exposed and changed through GPLErrorType.
 */
using System;
using System.Globalization;

namespace Ralvenia.Common.Communication.Protocols.GplComm;

public class GPLMessageException : ApplicationException
{
    public enum ExceptionType : int
    {
        CommunicationTimeout,
        MessageFormatError
    }

    /// <summary>
    /// Until GPLErrorType is set, this holds CommunicationTimeout, the enum's zero value.
    /// </summary>
    private ExceptionType messageType;

    /// <summary>
    /// Each switch branch returns the value already stored, so the getter always yields messageType
    /// unchanged.
    /// </summary>
    public ExceptionType GPLErrorType
    {
        get
        {
            switch (messageType)
            {
                case ExceptionType.CommunicationTimeout:
                    return ExceptionType.CommunicationTimeout;
                case ExceptionType.MessageFormatError:
                    return ExceptionType.MessageFormatError;
                default:
                    break;
            }

            return messageType;
        }

        set
        {
            messageType = value;
        }
    }

    /// <summary>
    /// This text is fixed and does not change with the value of GPLErrorType.
    /// </summary>
    public override string Message
    {
        get
        {
            return "Communication Timeout";
        }
    }

    /// <summary>
    /// The invariant culture makes the parse independent of the machine's regional settings.
    /// </summary>
    private static int ToInteger(string text)
    {
        return Convert.ToInt32(text, CultureInfo.InvariantCulture);
    }
}
