/*
 * Base class for handlers that convert one exception type into another. HandleException passes an
 * exception on unchanged unless it is a TSource. In that case the subclass's HandlerExceptionInner
 * builds the replacement.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public abstract class ConvertHandlerBase<TSource, TTarget> : IExceptionHandler
        where TSource : Exception
        where TTarget : Exception
    {
        protected abstract TTarget HandlerExceptionInner(TSource exception, Guid handlingInstanceId);
        
        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            return exception is TSource sourceException ? HandlerExceptionInner(sourceException, handlingInstanceId) : exception;
        }
    }
}
