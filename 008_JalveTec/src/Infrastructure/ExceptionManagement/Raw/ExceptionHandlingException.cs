/*
 * Defines an exception type derived directly from Exception that adds no members, only the usual
 * message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace JalveTec.Infrastructure.ExceptionManagement.Raw
{
    [Serializable]
    public class ExceptionHandlingException : Exception
    {
        public ExceptionHandlingException()
        {
        }

        public ExceptionHandlingException(string message)
            : base(message)
        {
        }

        public ExceptionHandlingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by serialization to rebuild an instance from its stored data, so it is protected
        /// rather than public.
        /// </summary>
        protected ExceptionHandlingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
