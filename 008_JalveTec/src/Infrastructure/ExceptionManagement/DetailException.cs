/*
 * Defines an exception derived from ApplicationException that carries, beside the message and
 * optional inner exception, settable details for showing and handling a failure: title, advice,
 * application and parameter text, an error code, and criticality and retry flags.
 */
using System;
using System.Runtime.Serialization;

namespace JalveTec.Infrastructure.ExceptionManagement
{
    [Serializable]
    public class DetailException : ApplicationException
    {
        public DetailException()
        {
        }

        public DetailException(string message)
            : base(message)
        {
        }

        public DetailException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected DetailException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Title { get; set; }

        public string Advice { get; set; }

        public string Application { get; set; }

        public string Parameters { get; set; }

        /// <summary>
        /// Unsigned, so a stored code is never negative; it defaults to zero when unset.
        /// </summary>
        public uint ErrorCode { get; set; }

        public bool IsCritical { get; set; }

        public bool CanRetry { get; set; }
    }
}
