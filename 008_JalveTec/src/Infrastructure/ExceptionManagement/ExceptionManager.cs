/*
 * Builds two named exception policies, "default" and "direct", and passes them to
 * Raw.ExceptionManager, to which every public method forwards unchanged. Each policy is a list of
 * entries that pair an exception type with a post-handling action and its handlers. The policy
 * definition keys the entries by type. When handling, it tries the exception's own type and then
 * each base type up to object, so the closest listed type wins. The dialog and localization
 * services are captured by the handlers created here.
 */
using JalveTec.Backend.Exceptions;
using JalveTec.Infrastructure.ExceptionManagement.Handlers;
using JalveTec.Infrastructure.ExceptionManagement.Interfaces;
using JalveTec.Infrastructure.ExceptionManagement.Raw;
using JalveTec.Manager;
using JalveTec.Presentation.ViewModel;
using JalveTec.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JalveTec.Infrastructure.ExceptionManagement
{
    /// <summary>
    /// The debugger steps over these members instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public class ExceptionManager : IExceptionManager
    {
        #region Fields
        private readonly IAttentionDlgService attentionDlgService;
        private readonly ILocalizationService localizationService;
        /// <summary>
        /// Created once in the constructor, so the policies and their handler instances live as
        /// long as this object.
        /// </summary>
        private readonly Raw.ExceptionManager manager;

        #endregion
        #region Constructors

        public ExceptionManager(IAttentionDlgService attentionDlgService, ILocalizationService localizationService)
        {
            this.attentionDlgService = attentionDlgService;
            this.localizationService = localizationService;
            // Must follow both field assignments, because the entry iterators read those fields
            // when the definitions enumerate them.
            this.manager = GetExceptionManager();
        }

        #endregion
        #region Methods
        public bool HandleException(Exception exceptionToHandle, string policyName)
        {
            return manager.HandleException(exceptionToHandle, policyName);
        }

        public bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            return manager.HandleException(exceptionToHandle, policyName, out exceptionToThrow);
        }

        public void Process(Action action, string policyName)
        {
            manager.Process(action, policyName);
        }

        public TResult Process<TResult>(Func<TResult> action, TResult defaultResult, string policyName)
        {
            return manager.Process(action, defaultResult, policyName);
        }

        public TResult Process<TResult>(Func<TResult> action, string policyName)
        {
            return manager.Process(action, policyName);
        }

        private IEnumerable<ExceptionPolicyDefinition> GetPolicyDefinitions()
        {
            yield return new ExceptionPolicyDefinition("default", GetEntriesForPolicyDefault());
            yield return new ExceptionPolicyDefinition("direct", GetEntriesForPolicyDirect());
        }

        /// <summary>
        /// Each exception type may appear only once per policy, because the definition builds a
        /// dictionary keyed by type and a duplicate key throws.
        /// </summary>
        private IEnumerable<ExceptionPolicyEntry> GetEntriesForPolicyDefault()
        {
            // One NLog handler instance is shared by every entry below that logs through NLog.
            var nLogHandler = new NLogHandler(NLog.LogManager.GetLogger("ExceptionManager"));
            var eLogHandler = new ELogHandler(localizationService);

            yield return new ExceptionPolicyEntry(typeof(AggregateException), PostHandlingAction.ThrowNewException,
                new ReplaceWithInnerHandler<AggregateException, Exception>(e => e.InnerExceptions.First()),
                nLogHandler);

            yield return new ExceptionPolicyEntry(typeof(PrinterManagerException), PostHandlingAction.ThrowNewException,
                new ReplaceWithInnerHandler<PrinterManagerException, Exception>(e => e.InnerException),
                nLogHandler);

            yield return new ExceptionPolicyEntry(typeof(ApplicationException), PostHandlingAction.ThrowNewException, new GenericDetailWrapHandler());
            // Fallback for types with no closer entry: an InvalidOperationException finds nothing
            // for itself or for SystemException, so it reaches this entry.
            yield return new ExceptionPolicyEntry(typeof(Exception), PostHandlingAction.ThrowNewException, new GenericDetailWrapHandler());
            yield return new ExceptionPolicyEntry(typeof(AsyncProcessException), PostHandlingAction.ThrowNewException, new GenericDetailWrapHandler());
            yield return new ExceptionPolicyEntry(typeof(TpacCallException), PostHandlingAction.ThrowNewException, new GenericDetailWrapHandler());
            yield return new ExceptionPolicyEntry(typeof(ExternalCallException), PostHandlingAction.ThrowNewException, new GenericDetailWrapHandler());
            yield return new ExceptionPolicyEntry(typeof(PrinterBackendException), PostHandlingAction.ThrowNewException, new PrinterBackendDetailWrapHandler(localizationService), nLogHandler);
            yield return new ExceptionPolicyEntry(typeof(DefPrinterBackendException), PostHandlingAction.ThrowNewException, new DefPrinterBackendDetailWrapHandler(localizationService), nLogHandler);

            // Only this entry and the next use PostHandlingAction.None; both show a dialog, and
            // DetailException is also given to the ELog handler.
            yield return new ExceptionPolicyEntry(typeof(DetailException), PostHandlingAction.None, eLogHandler, new ShowExceptionDialogHandler(attentionDlgService, localizationService));
            yield return new ExceptionPolicyEntry(typeof(PrnSelLimitExceededException), PostHandlingAction.None, new ShowPrnSelLimitExceededDialogHandler(attentionDlgService, localizationService));
        }

        private IEnumerable<ExceptionPolicyEntry> GetEntriesForPolicyDirect()
        {
            // A DetailException or a subclass of it is handled here; any other exception finds no
            // entry, so the definition returns true without running a handler.
            yield return new ExceptionPolicyEntry(typeof(DetailException), PostHandlingAction.None, new ShowExceptionDialogHandler(attentionDlgService, localizationService));
        }

        private Raw.ExceptionManager GetExceptionManager()
        {
            return new Raw.ExceptionManager(GetPolicyDefinitions());
        }

        #endregion
    }
}
