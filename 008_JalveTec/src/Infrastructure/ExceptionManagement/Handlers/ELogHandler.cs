/*
 * Writes each handled exception to the Windows Application event log and returns it unchanged. The
 * event id and category come from the exception's exact type. The event source is registered once,
 * on first use. For a DetailException, its extra fields are added as further replacement strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JalveTec.Backend.Exceptions;
using JalveTec.Infrastructure.ExceptionManagement.Raw;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class ELogHandler : IExceptionHandler
    {
        private const String eventLog = "Application";
        /// <summary>
        /// Lazy runs GetOrCreateEventSource at most once per process. With the default
        /// thread-safety mode, an exception from it is cached and rethrown on every later access,
        /// and the catch in HandleException absorbs it.
        /// </summary>
        private static readonly Lazy<string> lazyEventSrc = new Lazy<string>(GetOrCreateEventSource);

        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed exception falls back to the
        /// generic id 1000 in ExceptionToCatUIdx. Each entry holds an event id, a category and an
        /// entry type.
        /// </summary>
        private static readonly Dictionary<Type, EventInstance> eventInstanceDict = new Dictionary<Type, EventInstance>
        {
            {typeof(DefPrinterBackendException), new EventInstance(1001, 2, EventLogEntryType.Error)},
            {typeof(PrinterBackendException), new EventInstance(1002, 2, EventLogEntryType.Error)},
            {typeof(TpacCallException), new EventInstance(1003, 2, EventLogEntryType.Error)},
            {typeof(ExternalCallException), new EventInstance(1004, 2, EventLogEntryType.Error)},
        };

        public ELogHandler(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        private readonly ILocalizationService localizationService;

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            EventInstance reference = ExceptionToCatUIdx(exception);

            // Empty binary data, so the event carries only the replacement strings.
            var lastEvent = Enumerable.Empty<byte>().ToArray();
            // Write failures, and a source that can't be looked up or registered (a user without
            // administrative rights), are swallowed so that logging never replaces the exception
            // being handled.
            try
            {
                string eventSource = lazyEventSrc.Value;
                if (exception is DetailException detailException)
                {
                    // Message, Application, Parameters and ErrorCode become replacement strings in
                    // that order. For any other exception, only its message is written.
                    EventLog.WriteEvent(eventSource, reference, lastEvent, detailException.Message, detailException.Application, detailException.Parameters, detailException.ErrorCode);
                }
                else
                {
                    EventLog.WriteEvent(eventSource, reference, lastEvent, exception.Message);
                }
            }
            catch (Exception) { }
            return exception;
        }

        private EventInstance ExceptionToCatUIdx(Exception exception)
        {
            if (!eventInstanceDict.ContainsKey(exception.GetType()))
            {
                return new EventInstance(1000, 1, EventLogEntryType.Error);
            }

            return eventInstanceDict[exception.GetType()];
        }

        private static string GetOrCreateEventSource()
        {
            string eventSource = "DalroTo Printer Self Service";
            if (!EventLog.SourceExists(eventSource))
            {
                EventLog.CreateEventSource(eventSource, eventLog);
            }
            return eventSource;
        }
    }


}
