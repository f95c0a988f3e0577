/*
 * Serializable base exception for a failed external call, recording the application, its
 * parameters and an unsigned error code alongside the message. The serialization constructor adds
 * all three to the serialization info.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace JalveTec.Backend.Exceptions
{
    [Serializable]
    public class ExternalCallException : ApplicationException
    {
        /// <summary>
        /// Protected, so only derived exception types can create it with these details.
        /// </summary>
        protected ExternalCallException(string message, string application, string parameters, uint errorCode)
            : base(message)
        {
            this.Application = application;
            this.Parameters = parameters;
            this.ErrorCode = errorCode;
        }


        protected ExternalCallException(SerializationInfo info, StreamingContext context)
            :
                base(info, context)
        {
            info.AddValue("Application", this.Application);
            info.AddValue("Parameters", this.Parameters);
            info.AddValue("ErrorCode", this.ErrorCode);
        }

        public string Application { get; set; }
        public string Parameters { get; set; }
        public uint ErrorCode { get; set; }
    }
}
