/*
 * Binds a fixed logger name to the shared DbgLog singleton and forwards each level call with that
 * name, so all its messages go to one cached NLog logger. Nothing is written until
 * DbgLog.Initialize has succeeded.
 */
using DalroTo.Common;

namespace DalroTo.Common.Logging
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Logger
	{
		#region Methods (public)

		public Logger(string loggerName)
		{
			this.loggerName = loggerName;
			logInstance = DbgLog.GetInstance();
		}

		public void Trace(string message, params object[] args)
		{
			logInstance.Trace(loggerName, message, args);
		}

		public void Info(string message, params object[] args)
		{
			logInstance.Info(loggerName, message, args);
		}

		public void Warn(string message, params object[] args)
		{
			logInstance.Warn(loggerName, message, args);
		}

		public void Error(string message, params object[] args)
		{
			logInstance.Error(loggerName, message, args);
		}

		public void Fatal(string message, params object[] args)
		{
			logInstance.Fatal(loggerName, message, args);
		}

		#endregion Methods (public)


		#region Members

		protected string loggerName;
		protected DbgLog logInstance;

		#endregion Members
	}
}
