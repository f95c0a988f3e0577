/*
 * Exception that carries the unsigned exit code of an external process whose return code was
 * rejected, and adds that code to serialization info.
 */
using System;

namespace JalveTec.Backend.Exceptions
{
    [Serializable]
    public class AsyncProcessException : ApplicationException
    {
        public AsyncProcessException()
        { }

        protected AsyncProcessException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            :
                base(info, context)
        {
            info.AddValue("ExitCode", ExitCode);
        }

        public uint ExitCode { get; set; }
    }
}
