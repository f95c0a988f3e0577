/*
 * Runs actions under a named exception policy or hands a caught exception to one; one Process
 * overload also takes a default result.
 */
using System;

namespace JalveTec.Infrastructure.ExceptionManagement.Interfaces
{
    public interface IExceptionManager
    {
        bool HandleException(Exception exceptionToHandle, string policyName);
        bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow);
        void Process(Action action, string policyName);
        TResult Process<TResult>(Func<TResult> action, TResult defaultResult, string policyName);
        TResult Process<TResult>(Func<TResult> action, string policyName);
    }
}
