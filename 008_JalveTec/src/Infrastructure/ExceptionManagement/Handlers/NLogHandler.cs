/*
 * Logs each handled exception at Debug level through NLog, with the handling instance id as the
 * log message, and returns the exception unchanged.
 */
using System;
using NLog;
using JalveTec.Infrastructure.ExceptionManagement.Raw;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class NLogHandler : IExceptionHandler
    {
        private readonly ILogger logger;

        public NLogHandler(ILogger logger)
        {
            this.logger = logger;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            logger.Log(LogLevel.Debug, exception, handlingInstanceId.ToString());
            return exception;
        }
    }
}
