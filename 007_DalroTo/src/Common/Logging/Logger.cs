/*
 * Binds one logger name and forwards each level call, with its format arguments, to the shared
 * DbgLog instance, which formats and routes the message. Output appears only after DbgLog's
 * Initialize has succeeded.
 */
using System.Diagnostics;

namespace DalroTo.Common.Logging
{
    public class Logger
    {
        /// <summary>
        /// A null or empty name falls back to DbgLog's default logger.
        /// </summary>
        public Logger(
            string loggerName)
        {
            this.loggerName = loggerName;
            logInstance = DbgLog.GetInstance();
        }

        public void Trace(
            string message,
            params object[] args)
        {
            logInstance.Trace(loggerName, message, args);
        }

        public void Info(
            string message,
            params object[] args)
        {
            logInstance.Info(loggerName, message, args);
        }

        public void Warn(
            string message,
            params object[] args)
        {
            logInstance.Warn(loggerName, message, args);
        }

        public void Error(
            string message,
            params object[] args)
        {
            logInstance.Error(loggerName, message, args);
        }

        public void Fatal(
            string message,
            params object[] args)
        {
            logInstance.Fatal(loggerName, message, args);
        }

        protected string loggerName;
        protected DbgLog logInstance;
    };
}
