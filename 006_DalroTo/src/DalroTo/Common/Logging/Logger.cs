/*
 * Binds a logger name to the shared DbgLog instance, so callers can log at each level without
 * repeating the name. Each method forwards to the DbgLog method for the same level, which formats
 * the message and writes it through the NLog logger of that name. A null or empty name uses the
 * default TPLogger, and nothing is written before DbgLog.Initialize succeeds.
 */
using System.Runtime.InteropServices;

namespace DalroTo.Common.Logging
{
    [ComVisible(false)]
    public class Logger
    {
        protected string loggerName;
        protected DbgLog logInstance;

        public Logger(string loggerName)
        {
            this.loggerName = loggerName;
            // Only the reference is stored, so an Initialize on the shared instance after this
            // point still takes effect here.
            logInstance = DbgLog.GetInstance();
        }

        public void
        Trace(string message, params object[] args)
        {
            logInstance.Trace(loggerName, message, args);
        }

        public void
        Info(string message, params object[] args)
        {
            logInstance.Info(loggerName, message, args);
        }

        public void
        Warn(string message, params object[] args)
        {
            logInstance.Warn(loggerName, message, args);
        }

        public void
        Error(string message, params object[] args)
        {
            logInstance.Error(loggerName, message, args);
        }

        public void
        Fatal(string message, params object[] args)
        {
            logInstance.Fatal(loggerName, message, args);
        }
    }
}
