/*
 * Routes log messages to NLog without a compile-time reference. Initialize loads NLog.dll from the
 * calling assembly's directory, looks up LogManager.GetLogger and the five Logger level methods by
 * reflection, and creates a default logger. Each Log overload and level helper then resolves a
 * named logger, creating and caching it in loggerMap on first use, and invokes the level's method
 * under a lock on the singleton. Until Initialize succeeds, or after a failure resets the members,
 * logging calls return without writing.
 */
using System;
using DalroTo.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

namespace DalroTo.Common.Logging
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DbgLog : IDisposable
	{
		#region Enums

		/// <summary>
		/// Values 1 to 5 double as indexes into methodInfos, whose slot 0 holds GetLogger; Error
		/// (4), for example, invokes the Error method stored at index 4.
		/// </summary>
		public enum LogLevel : ushort
		{
			Trace = 1,
			Info = 2,
			Warning = 3,
			Error = 4,
			Fatal = 5
		}

		#endregion Enums


		#region AutoProperties


		#endregion AutoProperties


		#region Properties


		#endregion Properties


		#region Methods

		/// <summary>
		/// Returns the single instance created during type initialization; it writes nothing until
		/// Initialize has succeeded.
		/// </summary>
		public static DbgLog GetInstance()
		{
			return m_Instance;
		}

		/// <summary>
		/// May be called again, since it first clears the previous state and then reloads. Any
		/// failure leaves the members null, so logging stays disabled instead of throwing.
		/// </summary>
		public void Initialize()
		{
			lock (this)
			{
				InitMembers();

				try
				{
					// build the file name (location of NLog.dll) and load the assembly
					string fqFileName = Assembly.GetCallingAssembly().Location;
					// A location with no backslash, or with one only at the first position, leaves
					// logging disabled.
					int lastSep = fqFileName.LastIndexOf('\\');
					if (lastSep <= 0)
					{
						// something wrong...
						return;
					}
					fqFileName = fqFileName.Substring(0, lastSep + 1) + NLogFileName;

					nlogLib = Assembly.LoadFile(fqFileName);

					Module mod = nlogLib.GetModule(NLogFileName);
					Type logMgr = mod.GetType(NLogMgrName);
					Type loggerType = mod.GetType(NLoggerName);

					// create the method infos
					methodInfos = new MethodInfo[6];
					Type[] logMethodParams = new Type[] { typeof(string) };
					methodInfos[0] = logMgr.GetMethod(NLogGetLoggerMethod, logMethodParams);
					methodInfos[1] = loggerType.GetMethod(NLogTraceMethod, logMethodParams);
					methodInfos[2] = loggerType.GetMethod(NLogInfoMethod, logMethodParams);
					methodInfos[3] = loggerType.GetMethod(NLogWarningMethod, logMethodParams);
					methodInfos[4] = loggerType.GetMethod(NLogErrorMethod, logMethodParams);
					methodInfos[5] = loggerType.GetMethod(NLogFatalMethod, logMethodParams);

					// Creates the default logger up front; a null result means there is no usable
					// logger, so the state is reset.
					object[] param = new object[1];
					param[0] = NLogDefLoggerName;
					object loggerInstance = methodInfos[0].Invoke(null, param);
					if (loggerInstance == null)
					{
						// something really bad happened...
						InitMembers();
						return;
					}

					// set the logger map
					loggerMap = new Dictionary<string, object>(1);
					loggerMap[NLogDefLoggerName] = loggerInstance;
				}
				catch (Exception)
				{
					InitMembers();
					return;
				}
			}
		}

		/// <summary>
		/// Uses the file label as the logger name, so each distinct label gets its own cached NLog
		/// logger. The text gets a file and number prefix: file 'A.cpp', number 7 and message 'x'
		/// become 'A.cpp:7 x'. Formatting or invocation errors are swallowed.
		/// </summary>
		public void Log(DbgLog.LogLevel level, string strFileName, int lineNumber, string strMessage, params object[] args)
		{
			lock (this)
			{
				object logger = GetLogger(strFileName);
				if (logger == null)
				{
					// no error...
					return;
				}

				// Values outside the enum's range would index past methodInfos or land on the
				// GetLogger slot, so they are rejected here.
				if (level < LogLevel.Trace || level > LogLevel.Fatal)
				{
					// unknown log level specified...
					return;
				}

				try
				{
					string logMessage = string.Format("{0}:{1} {2}", strFileName, lineNumber, string.Format(strMessage, args));
					object[] param = new object[1];
					param[0] = logMessage;
					methodInfos[(UInt16)level].Invoke(logger, param);
				}
				catch (Exception)
				{
					// the message could not be logged...
					return;
				}
			}
		}

		/// <summary>
		/// Writes to the default logger, without a file and line prefix.
		/// </summary>
		public void Log(DbgLog.LogLevel level, string strMessage, params object[] args)
		{
			InternalLog(level, NLogDefLoggerName, strMessage, args);
		}

		public void Trace(string strLoggerName, string strMessage, params object[] args)
		{
			InternalLog(LogLevel.Trace, strLoggerName, strMessage, args);
		}

		public void Info(string strLoggerName, string strMessage, params object[] args)
		{
			InternalLog(LogLevel.Info, strLoggerName, strMessage, args);
		}

		public void Warn(string strLoggerName, string strMessage, params object[] args)
		{
			InternalLog(LogLevel.Warning, strLoggerName, strMessage, args);
		}

		public void Error(string strLoggerName, string strMessage, params object[] args)
		{
			InternalLog(LogLevel.Error, strLoggerName, strMessage, args);
		}

		public void Fatal(string strLoggerName, string strMessage, params object[] args)
		{
			InternalLog(LogLevel.Fatal, strLoggerName, strMessage, args);
		}

		protected DbgLog()
		{
			InitMembers();
		}

		protected void InitMembers()
		{
			nlogLib = null;
			methodInfos = null;
			loggerMap = null;
		}

		// return NULL if logger is not available
		protected object GetLogger(string strLoggerName)
		{
			// Every caller holds the lock on this instance, which serializes access to loggerMap.
			if (loggerMap == null)
			{
				// not initialized...
				return null;
			}

			// A null or empty name maps to the default 'TPLogger'.
			if ((strLoggerName == null) || (strLoggerName.Length <= 0))
			{
				// ok, log to default logger...
				strLoggerName = NLogDefLoggerName;
			}

			object logger;
			// On first use of a name, NLog's GetLogger creates the logger and it is cached; later
			// calls reuse the cached object.
			if (!loggerMap.ContainsKey(strLoggerName))
			{
				// create the logger for every TPLogger
				object[] param = new object[1];
				param[0] = strLoggerName;
				logger = methodInfos[0].Invoke(null, param);

				loggerMap[strLoggerName] = logger;	// Assuming key does not exist...
			}
			else
			{
				logger = loggerMap[strLoggerName];
			}

			return logger;
		}

		/// <summary>
		/// Used by the overloads without a file prefix: the message only goes through string.Format
		/// with args, and any error is ignored.
		/// </summary>
		protected void InternalLog(LogLevel level, string strLoggerName, string strMessage, params object[] args)
		{
			lock (this)
			{
				object logger = GetLogger(strLoggerName);
				if (logger == null)
				{
					// no error...
					return;
				}

				if (level < LogLevel.Trace || level > LogLevel.Fatal)
				{
					// unknown log level specified...
					return;
				}

				try
				{
					object[] param = new object[1];
					param[0] = string.Format(strMessage, args);
					methodInfos[(UInt16)level].Invoke(logger, param);
				}
				catch (Exception)
				{
					// the message could not be logged...
					return;
				}
			}
		}

		#endregion Methods


		#region Events

		#endregion Events


		#region Members

		#region Disposable Pattern Implementation

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Nothing is released here; the loaded NLog assembly and the cached loggers stay in place.
		/// </summary>
		public void Dispose()
		{
			// always call Dispose( true );
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion Disposable Pattern Implementation

		protected static string NLogFileName = "NLog.dll";
		protected static string NLogMgrName = "NLog.LogManager";
		protected static string NLoggerName = "NLog.Logger";

		protected static string NLogGetLoggerMethod = "GetLogger";
		protected static string NLogTraceMethod = "Trace";
		protected static string NLogInfoMethod = "Info";
		protected static string NLogWarningMethod = "Warn";
		protected static string NLogErrorMethod = "Error";
		protected static string NLogFatalMethod = "Fatal";

		/// <summary>
		/// Name of the default logger that Initialize creates and that empty logger names fall back
		/// to.
		/// </summary>
		protected static string NLogDefLoggerName = "TPLogger";

		protected static DbgLog m_Instance = new DbgLog();

		protected Assembly nlogLib;
		protected MethodInfo[] methodInfos;
		protected Dictionary<string, object> loggerMap;

		#endregion Members
	}
}
