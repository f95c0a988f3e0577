/*
 * Defines the exception for failures of the TPAutoConnect command-line call, with a context that
 * tells a failed call apart from an input-encoding precondition.
 */
using System;
using System.Runtime.Serialization;


namespace JalveTec.Backend.Exceptions
{
    /// <summary>
    /// Exception class which is thrown when an error on TPAC CLI side ocurred
    /// </summary>
    [Serializable]
    public class TpacCallException : ExternalCallException
    {
        public enum ErrorContext
        {
            Call,
            PreConditionInputEncoding
        }

        private readonly ErrorContext context;

        /// <summary>
        /// Leaves the errors and parameters empty and the error code at zero, so only the context
        /// tells what went wrong.
        /// </summary>
        public TpacCallException(ErrorContext context) : this(context, string.Empty, string.Empty, 0)
        {
        }

        /// <summary>
        /// Always passes the fixed tool name "TPAutoConnect" to the base, along with the error
        /// text, parameters and error code.
        /// </summary>
        public TpacCallException(
            ErrorContext context,
            string errors,
            string parameters,
            uint errorCode) : base(errors, "TPAutoConnect", parameters, errorCode)
        {
            this.context = context;
        }

        protected TpacCallException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }

        public ErrorContext Context => context;
    }
}
