/*
 * Holds named exception policies and runs exceptions through them. HandleException finds a policy
 * by name and returns its verdict. The Process overloads run a delegate and route any exception it
 * throws to the policy. They rethrow the exception when the verdict is true and swallow it when it
 * is false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalveTec.Infrastructure.ExceptionManagement.Raw
{
    public class ExceptionManager
    {
        /// <summary>
        /// ToDictionary throws ArgumentException when two policies share a PolicyName, and
        /// ArgumentNullException for a null collection.
        /// </summary>
        public ExceptionManager(params ExceptionPolicyDefinition[] exceptionPolicies) : this(exceptionPolicies.ToDictionary(e => e.PolicyName))
        {
        }

        public ExceptionManager(IEnumerable<ExceptionPolicyDefinition> exceptionPolicies) : this(exceptionPolicies.ToDictionary(e => e.PolicyName))
        {
        }

        public ExceptionManager(IDictionary<string, ExceptionPolicyDefinition> exceptionPolicies)
        {
            if (exceptionPolicies == null)
            {
                throw new ArgumentNullException(nameof(exceptionPolicies));
            }

            // The dictionary is kept by reference, so later changes the caller makes to it are
            // seen here.
            this.exceptionPolicies = exceptionPolicies;
        }

        private readonly IDictionary<string, ExceptionPolicyDefinition> exceptionPolicies;

        /// <summary>
        /// Returns a new array, a snapshot of the policies at the time of the call.
        /// </summary>
        public IEnumerable<ExceptionPolicyDefinition> Policies => exceptionPolicies.Values.ToArray();

        public bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (policyName == null)
            {
                throw new ArgumentNullException(nameof(policyName));
            }
            if (exceptionToHandle == null)
            {
                throw new ArgumentNullException(nameof(exceptionToHandle));
            }

            if (!exceptionPolicies.TryGetValue(policyName, out ExceptionPolicyDefinition policy))
            {
                throw new ApplicationException(string.Format(CultureInfo.CurrentCulture, "The exception policy {0} could not be found.", policyName));
            }
            return policy.HandleException(exceptionToHandle);
        }

        public bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            try
            {
                var result = HandleException(exceptionToHandle, policyName);
                exceptionToThrow = null;
                return result;
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from the policy itself, such as an unknown
                // name, comes back through exceptionToThrow with a result of true instead of being
                // thrown.
                exceptionToThrow = e;
                return true;
            }
        }

        public void Process(Action action, string policyName)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (policyName == null)
            {
                throw new ArgumentNullException(nameof(policyName));
            }

            try
            {
                action();
            }
            catch (Exception e)
            {
                // On false, the exception is swallowed and Process returns normally. On true,
                // `throw;` rethrows the original with its stack trace. An exception thrown by the
                // policy itself escapes instead.
                if (!HandleException(e, policyName))
                    return;

                throw;
            }
        }

        public TResult Process<TResult>(Func<TResult> action, TResult defaultResult, string policyName)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (policyName == null)
            {
                throw new ArgumentNullException(nameof(policyName));
            }

            try
            {
                return action();
            }
            catch (Exception e)
            {
                if (HandleException(e, policyName))
                    throw;
            }

            // This is reached only when the action threw and the policy returned false.
            return defaultResult;
        }

        public TResult Process<TResult>(Func<TResult> action, string policyName)
        {
            // A swallowed failure yields default(TResult), such as null for a reference type or 0
            // for int.
            return Process(action, default(TResult), policyName);
        }
    }
}
