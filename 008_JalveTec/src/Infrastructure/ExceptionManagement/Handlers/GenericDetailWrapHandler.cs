/*
 * Wraps every exception, whatever its type, in a DetailException that has the same message and
 * keeps the original as its inner exception.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class GenericDetailWrapHandler : IExceptionHandler
    {
        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            return new DetailException(exception.Message, exception);
        }
    }
}
