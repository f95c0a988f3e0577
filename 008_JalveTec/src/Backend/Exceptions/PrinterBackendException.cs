/*
 * Defines a printer backend failure that records which stage failed, such as a missing service or
 * a get, set or remap operation.
 */
using System;
using System.Runtime.Serialization;

namespace JalveTec.Backend.Exceptions
{
    [Serializable]
    public class PrinterBackendException : ApplicationException
    {
        public enum ErrorContext
        {
            TpacNotFound,
            ServiceNotRunning,
            ServiceNotInstalled,
            WhileOpRemap,
            WhileOpGet,
            WhileOpSet
        }

        /// <summary>
        /// The base message is always empty, so handlers must read Context to learn what failed;
        /// the optional inner exception holds the underlying cause.
        /// </summary>
        public PrinterBackendException(ErrorContext context, Exception exception = null) : base("", exception)
        {
            Context = context;
        }

        protected PrinterBackendException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ErrorContext Context { get; }
    }
}
