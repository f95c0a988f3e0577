using System;
using System.Collections.Generic;
using System.Linq;

namespace JalveTec.Infrastructure.ExceptionManagement.Raw
{
    /// <summary>
    /// A collection of <see cref="ExceptionPolicyEntry"/>(s).
    /// </summary>
    public class ExceptionPolicyDefinition
    {
        #region Fields

        /// <summary>
        /// Keyed by the exact exception type; inheritance is resolved by FindExceptionPolicyEntry,
        /// not by the dictionary.
        /// </summary>
        private IDictionary<Type, ExceptionPolicyEntry> policyEntries;

        #endregion
        #region Properties

        /// <summary>
        /// Holds the name of the policy.
        /// </summary>
        public string PolicyName { get; private set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Erzeugen einer neuen Sammelinstanz.
        /// </summary>
        /// <param name="policyName">Name der Sammlung.</param>
        /// <param name="policyEntries">Richtlinien die innerhalb der Sammlung existieren sollen.</param>
        /// <exception cref="ArgumentNullException">
        /// Wenn <paramref name="policyEntries"/> null ist.
        /// </exception>
        public ExceptionPolicyDefinition(string policyName, IEnumerable<ExceptionPolicyEntry> policyEntries)
            : this(policyName, policyEntries.ToDictionary(e => e.ExceptionType))
        {
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse <see cref="ExceptionPolicyDefinition"/>.
        /// </summary>
        /// <param name="policyName">Name of the policy definition.</param>
        /// <param name="policyEntries">Richtlinien die innerhalb der Sammlung existieren sollen.</param>
        /// <exception cref="ArgumentException">
        /// If the policyName is empty.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Wenn <paramref name="policyEntries"/> null ist.
        /// </exception>
        public ExceptionPolicyDefinition(string policyName, IDictionary<Type, ExceptionPolicyEntry> policyEntries)
        {
            if (policyEntries == null)
                throw new ArgumentNullException(nameof(policyEntries));
            if (string.IsNullOrEmpty(policyName))
                throw new ArgumentException("The policy name may not be null or empty.", nameof(policyName));

            this.policyEntries = policyEntries;
            PolicyName = policyName;
            // Each entry is stamped with this policy's name; an entry shared by two definitions
            // would keep whichever name was set last.
            InjectPolicyNameIntoEntries();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Bearbeiten der übergebenen Ausnahme und zur Verfügungstellen der Verarbeitungsinformationen.
        /// </summary>
        /// <param name="exceptionToHandle">
        /// Die zu verarbeitende Ausnahme.
        /// </param>
        /// <returns>
        /// Gibt an ob eine erneute Ausnahme geworfen werden soll
        /// </returns>
        public bool HandleException(Exception exceptionToHandle)
        {
            if (exceptionToHandle == null)
                throw new ArgumentNullException("exceptionToHandle");

            // Exact type first, then each base type in turn, until an entry is found.
            var policyEntry = GetPolicyEntry(exceptionToHandle);

            // With no matching entry, the caller is told to rethrow the original exception.
            if (policyEntry == null)
                 return true;

            return policyEntry.Handle(exceptionToHandle);
        }

        private ExceptionPolicyEntry GetPolicyEntry(Exception ex)
        {
            return FindExceptionPolicyEntry(ex.GetType());
        }

        /// <summary>
        /// Gibt die Ausnahmebearbeitungsrichtlinie für den angegebenen Ausnahmetypen zurück.
        /// </summary>
        /// <param name="exceptionType">
        /// The type of the exception.
        /// </param>
        /// <returns>
        /// <see cref="ExceptionPolicyEntry"/> for <paramref name="exceptionType"/>.
        /// </returns>
        public ExceptionPolicyEntry GetPolicyEntry(Type exceptionType)
        {
            if (policyEntries.ContainsKey(exceptionType))
                return policyEntries[exceptionType];

            return null;
        }

        private ExceptionPolicyEntry FindExceptionPolicyEntry(Type exceptionType)
        {
            ExceptionPolicyEntry policyEntry = null;
            // Stops at object, so the search ends after Exception; object itself is never looked
            // up.
            while (exceptionType != typeof(object))
            {
                policyEntry = GetPolicyEntry(exceptionType);
                if (policyEntry != null)
                    break;
                exceptionType = exceptionType?.BaseType;
            }
            return policyEntry;
        }

        private void InjectPolicyNameIntoEntries()
        {
            foreach (var item in policyEntries.Values)
                item.PolicyName = PolicyName;
        }
        #endregion
    }
}
