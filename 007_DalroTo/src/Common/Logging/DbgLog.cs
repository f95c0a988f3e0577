/*
 * Loads NLog.dll at run time from the folder of the calling assembly and drives it entirely
 * through reflection. Initialize resolves LogManager.GetLogger and the five Logger level methods
 * into methodInfos, then creates the default logger and caches it in loggerMap. Any failure along
 * the way resets all three members to null. Log and InternalLog find or create a named logger
 * through GetLogger, format the message and invoke the matching level method. They do nothing
 * while uninitialized or when a call throws. The one shared instance is reached through
 * GetInstance, and these methods serialize on a lock on it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Reflection;


namespace DalroTo.Common.Logging
{
    // NLog logger wrapper

    public class DbgLog : IDisposable
    {
        // log level
        public enum LogLevel : UInt16
        {
            /// <summary>
            /// The values double as indexes into methodInfos, whose slot 0 holds GetLogger, so
            /// Warning = 3 selects methodInfos[3], the Warn method.
            /// </summary>
            Trace = 1,
            Info = 2,
            Warning = 3,
            Error = 4,
            Fatal = 5,
        };

        // get singleton instance
        public static DbgLog GetInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// Must run before anything is written: until it succeeds loggerMap stays null and every
        /// log call returns early. Calling it again starts over from a cleared state.
        /// </summary>
        public void Initialize()
        {
            lock (this)
            {
                InitMembers();

                try
                {
                    // NLog.dll is expected next to the assembly that called Initialize, with a
                    // backslash-separated path, e.g. C:\app\Tool.exe gives C:\app\NLog.dll.
                    string strNLogLibraryFullName = Assembly.GetCallingAssembly().Location;

                    int pos = strNLogLibraryFullName.LastIndexOf('\\');
                    // If there is no backslash (pos is -1) or the only one is at index 0, the
                    // members are left null, so logging stays off.
                    if (pos <= 0)
                        return;

                    strNLogLibraryFullName = strNLogLibraryFullName.Substring(0, pos + 1) + NLogFileName;


                    nlogLib = Assembly.LoadFile(strNLogLibraryFullName);


                    Module nlogModule = nlogLib.GetModule(NLogFileName);
                    Type typeMgr = nlogModule.GetType(NLogMgrName);
                    Type typeLogger = nlogModule.GetType(NLoggerName);
                    // Slots 1 to 5 line up with the LogLevel values, and each lookup binds the
                    // overload taking a single string.
                    methodInfos = new MethodInfo[6];
                    methodInfos[0] = typeMgr.GetMethod(NLogGetLoggerMethod, new Type[] { typeof(string) });
                    methodInfos[1] = typeLogger.GetMethod(NLogTraceMethod, new Type[] { typeof(string) });
                    methodInfos[2] = typeLogger.GetMethod(NLogInfoMethod, new Type[] { typeof(string) });
                    methodInfos[3] = typeLogger.GetMethod(NLogWarningMethod, new Type[] { typeof(string) });
                    methodInfos[4] = typeLogger.GetMethod(NLogErrorMethod, new Type[] { typeof(string) });
                    methodInfos[5] = typeLogger.GetMethod(NLogFatalMethod, new Type[] { typeof(string) });


                    // GetLogger is static, hence the null target. Creating the default logger up
                    // front means a failure here disables logging at once.
                    Object logger = methodInfos[0].Invoke(null, new Object[] { NLogDefLoggerName });
                    if (logger == null)
                    {
                        InitMembers();
                        return;
                    }

                    // The map is created only after every step has succeeded, and GetLogger checks
                    // it to tell whether logging is ready.
                    loggerMap = new Dictionary<string, object>(1);
                    loggerMap[NLogDefLoggerName] = logger;
                }
                catch (System.Exception)
                {
                    InitMembers();
                }
            }
        }

        public void Log(LogLevel level, string strFileName, int lineNumber, string strMessage, params object[] args)
        {
            lock (this)
            {
                Object logger = GetLogger(strFileName);
                if (logger == null)
                    return;

                // Stops a level cast from an out-of-range number from invoking slot 0 (GetLogger)
                // or indexing past slot 5.
                if (level < LogLevel.Trace || level > LogLevel.Fatal)
                    return;

                // Format errors, such as too few args for the placeholders, and exceptions from
                // NLog are swallowed so the caller never sees them.
                try
                {
                    string strFullMessage = string.Format("{0}:{1} {2}", strFileName, lineNumber, string.Format(strMessage, args));
                    methodInfos[(int)level].Invoke(logger, new Object[]{ strFullMessage });
                }
                catch (System.Exception)
                {
                }
            }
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


        /// <summary>
        /// The constructor is protected, so outside code goes through GetInstance. Members start
        /// null, which means logging is disabled.
        /// </summary>
        protected DbgLog()
        {
            InitMembers();
        }



        void t() { return; }


        // helper
        protected void InitMembers()
        {
            nlogLib = null;
            methodInfos = null;
            loggerMap = null;
        }

        /// <summary>
        /// Must be called under the lock because it changes loggerMap. A null or empty name maps to
        /// the default logger. A name not seen before is created through LogManager.GetLogger and
        /// cached, even if the result is null, so each name is looked up only once.
        /// </summary>
        protected Object GetLogger(string strLoggerName)
        {
            if (loggerMap == null)
                return null;

            if (String.IsNullOrEmpty(strLoggerName))
                strLoggerName = NLogDefLoggerName;

            Object logger = null;

            if (!loggerMap.ContainsKey(strLoggerName))
            {
                logger = methodInfos[0].Invoke(null, new Object[] { strLoggerName });
                loggerMap[strLoggerName] = logger;
            }
            else
                logger = loggerMap[strLoggerName];

            return logger;
        }

        protected void InternalLog(LogLevel level, string strLoggerName, string strMessage, params object[] args)
        {
            lock (this)
            {
                Object logger = GetLogger(strLoggerName);
                if (logger == null)
                    return;

                if (level < LogLevel.Trace || level > LogLevel.Fatal)
                    return;

                try
                {
                    methodInfos[(int)level].Invoke(logger, new Object[]{ string.Format(strMessage, args) });
                }
                catch (System.Exception)
                {
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// This is the usual dispose pattern, where subclasses put their cleanup in the virtual
        /// overload.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        // members
        protected static string NLogFileName = "NLog.dll";
        protected static string NLogMgrName = "NLog.LogManager";
        protected static string NLoggerName = "NLog.Logger";

        protected static string NLogGetLoggerMethod = "GetLogger";      // (string) @return Logger
        protected static string NLogTraceMethod = "Trace";              // (string)
        protected static string NLogInfoMethod = "Info";                // (string)
        protected static string NLogWarningMethod = "Warn";             // (string)
        protected static string NLogErrorMethod = "Error";              // (string)
        protected static string NLogFatalMethod = "Fatal";              // (string)

        /// <summary>
        /// This name is used for the logger created in Initialize and whenever a caller passes no
        /// name.
        /// </summary>
        protected static string NLogDefLoggerName = "TPLogger";

        /// <summary>
        /// The instance is built at type initialization, before Initialize has run.
        /// </summary>
        protected static DbgLog m_Instance = new DbgLog();


        /// <summary>
        /// All three fields are null until Initialize succeeds, and InitMembers resets them
        /// together.
        /// </summary>
        protected Assembly nlogLib;
        protected MethodInfo[] methodInfos;
        protected Dictionary<string, Object> loggerMap;
    }
}
