/*
 * Defines an empty serializable ApplicationException subtype that carries no message, inner
 * exception or extra data.
 */
using System;
using System.Runtime.Serialization;

namespace JalveTec.Backend.Exceptions
{
    [Serializable]
    public class DefPrinterBackendException : ApplicationException
    {
        public DefPrinterBackendException()
        {
        }

        protected DefPrinterBackendException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
