/*
 * Exception for printer-manager failures that wraps an inner exception, with a serialization
 * constructor for the formatter.
 */
using System;
using System.Runtime.Serialization;

namespace JalveTec.Manager;

[Serializable]
public class PrinterManagerException : ApplicationException
{
    public PrinterManagerException()
    {
    }

    /// <summary>
    /// The empty message leaves the inner exception as the only detail.
    /// </summary>
    public PrinterManagerException(Exception exception) : base("", exception)
    {
    }

    public PrinterManagerException(string message, Exception exception) : base(message, exception)
    {
    }

    protected PrinterManagerException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    {
    }
}
