using System;
using System.Collections.Generic;
using System.Linq;

namespace JalveTec.Infrastructure.ExceptionManagement.Raw
{
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }

    public enum PostHandlingAction
    {
        /// <summary>The exception is handled: the caller goes on.</summary>
        None,
        /// <summary>The caller rethrows the original exception.</summary>
        NotifyRethrow,
        /// <summary>The exception that the handler chain returns is thrown.</summary>
        ThrowNewException
    }

    /// <summary>What a policy does with one exception type: the handler chain, then the post-handling action.</summary>
    public class ExceptionPolicyEntry
    {
        private readonly PostHandlingAction postHandlingAction;
        private readonly IEnumerable<IExceptionHandler> handlers;

        public ExceptionPolicyEntry(Type exceptionType, PostHandlingAction postHandlingAction, params IExceptionHandler[] handlers)
        {
            ExceptionType = exceptionType ?? throw new ArgumentNullException(nameof(exceptionType));
            this.postHandlingAction = postHandlingAction;
            this.handlers = handlers ?? throw new ArgumentNullException(nameof(handlers));
        }

        public Type ExceptionType { get; }

        public string PolicyName { get; set; }

        /// <summary>True when the caller must rethrow the original exception.</summary>
        public bool Handle(Exception exceptionToHandle)
        {
            if (exceptionToHandle == null)
                throw new ArgumentNullException(nameof(exceptionToHandle));
            var handlingInstanceId = Guid.NewGuid();
            var chainException = exceptionToHandle;
            foreach (var handler in handlers)
            {
                try
                {
                    chainException = handler.HandleException(chainException, handlingInstanceId);
                }
                catch (Exception e)
                {
                    throw new ExceptionHandlingException($"The handler {handler.GetType().Name} of policy {PolicyName} failed.", e);
                }
            }
            switch (postHandlingAction)
            {
                case PostHandlingAction.NotifyRethrow:
                    return true;
                case PostHandlingAction.ThrowNewException:
                    throw chainException;
                default:
                    return false;
            }
        }
    }
}
