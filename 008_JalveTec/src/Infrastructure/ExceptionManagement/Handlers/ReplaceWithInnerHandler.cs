/*
 * Replaces an exception of type TSource, including its subclasses, with the result of the
 * replaceFunc given at construction. Any other exception passes through unchanged.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class ReplaceWithInnerHandler<TSource, TTarget> : IExceptionHandler
        where TSource : Exception
        where TTarget : Exception
    {
        private readonly Func<TSource, TTarget> replaceFunc;

        public ReplaceWithInnerHandler(Func<TSource, TTarget> replaceFunc)
        {
            this.replaceFunc = replaceFunc;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            // A null exception fails the is test and is returned as null.
            return exception is TSource sourceException ? replaceFunc(sourceException) : exception;
        }
    }
}
