/*
 * Routes log calls to NLog through reflection, so no compile-time reference to NLog is needed and
 * nothing is logged when it is absent. A single instance is created at type load and starts with
 * no library. Initialize loads NLog.dll from the calling assembly's folder, resolves
 * LogManager.GetLogger and the five level methods, and creates the default logger. Until that
 * succeeds, and after any failure in it, the logger map is null and every logging call returns at
 * once. All entry points lock the instance, and each named logger is fetched once and cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Logging
{
    [ComVisible(false)]
    public class DbgLog : IDisposable
    {
        /// <summary>
        /// The numeric values 1 to 5 double as indices into methodInfos, whose slot 0 holds
        /// GetLogger.
        /// </summary>
        public enum LogLevel : ushort
        {
            Trace = 1,
            Info,
            Warning,
            Error,
            Fatal
        }
        protected static string NLogFileName = "NLog.dll";
        protected static string NLogMgrName = "NLog.LogManager";
        protected static string NLoggerName = "NLog.Logger";
        protected static string NLogGetLoggerMethod = "GetLogger";
        protected static string NLogTraceMethod = "Trace";
        protected static string NLogInfoMethod = "Info";
        protected static string NLogWarningMethod = "Warn";
        protected static string NLogErrorMethod = "Error";
        protected static string NLogFatalMethod = "Fatal";
        protected static string NLogDefLoggerName = "TPLogger";

        /// <summary>
        /// Created during type initialization with every member null, so logging stays off until
        /// Initialize succeeds.
        /// </summary>
        protected static DbgLog m_Instance = new DbgLog();
        protected Assembly nlogLib;
        protected MethodInfo[] methodInfos;
        /// <summary>
        /// Maps logger names to NLog logger objects; a null map means logging is disabled.
        /// </summary>
        protected Dictionary<string, object> loggerMap;

        public static DbgLog GetInstance()
        {
            return m_Instance;
        }


        public void
        Initialize()
        {
            // Locking the shared instance keeps Log and InternalLog from seeing half-assigned
            // members while they are being set up.
            lock (this)
            {
                try
                {
                    // Resetting first means a repeated call that fails leaves logging off, not
                    // half-built from an earlier call.
                    InitMembers();
                    try
                    {
                        string csFile = Assembly.GetCallingAssembly().Location;

                        int idx = csFile.LastIndexOf('\\');
                        // A path with no folder part leaves the members reset, so logging stays
                        // disabled.
                        if (idx <= 0)
                            return;
                        csFile = csFile.Substring(0, idx + 1);
                        csFile = csFile + NLogFileName;

                        // Assembly.LoadFile loads exactly this path, so NLog.dll has to sit beside
                        // the calling assembly.
                        nlogLib = Assembly.LoadFile(csFile);
                        Module nlogModule = nlogLib.GetModule(NLogFileName);
                        Type nlogMgrType = nlogModule.GetType(NLogMgrName);
                        Type nloggerType = nlogModule.GetType(NLoggerName);

                        // Six slots: index 0 for GetLogger and indices 1 to 5 for Trace through
                        // Fatal, matching the LogLevel values.
                        methodInfos = new MethodInfo[ (int) LogLevel.Fatal + 1 ]; 

                        // Each lookup asks for the overload that takes a single string, the only
                        // form invoked later.
                        Type[] methodParams = new Type[1] {typeof(string)};

                        methodInfos[0] = nlogMgrType.GetMethod(NLogGetLoggerMethod, methodParams);
                        methodInfos[1] = nloggerType.GetMethod(NLogTraceMethod, methodParams);
                        methodInfos[2] = nloggerType.GetMethod(NLogInfoMethod, methodParams);
                        methodInfos[3] = nloggerType.GetMethod(NLogWarningMethod, methodParams);
                        methodInfos[4] = nloggerType.GetMethod(NLogErrorMethod, methodParams);
                        methodInfos[5] = nloggerType.GetMethod(NLogFatalMethod, methodParams);

                        object[] getLoggerParams = new object[1] { NLogDefLoggerName };
                        // GetLogger is static, so the target is null; the result is the default
                        // logger named TPLogger.
                        object nloggerObject = methodInfos[0].Invoke(null, getLoggerParams);
                        if (null == nloggerObject)
                        {
                            InitMembers();
                            return;
                        }

                        loggerMap = new Dictionary<string, object>(1);
                        loggerMap[NLogDefLoggerName] = nloggerObject;
                    }
                    catch (System.Exception e)
                    {
                        // Any reflection failure, such as a type that cannot be found, resets
                        // every member and disables logging.
                        InitMembers();
                    }

                }
                finally
                {
                }
            }
        }


        public void
        Log(LogLevel level, string strFileName, int lineNumber, string strMessage, params object[] args)
        {
            lock (this)
            {
                // The source file name doubles as the logger name, so each file logs through its
                // own NLog logger.
                object nlogg = GetLogger(strFileName);
                if (null == nlogg)
                    return;
                
                // Values outside Trace to Fatal, such as a cast 0, return here before methodInfos
                // is indexed.
                if (((ushort)level < (ushort) LogLevel.Trace) || ((ushort) level > (ushort) LogLevel.Fatal))
                    return;

                try
                {
                    // The message gets a source prefix: file "A.cpp", number 7, format "x={0}" and
                    // argument 3 give "A.cpp:7 x=3".
                    string message = string.Format("{0}:{1} {2}", strFileName, lineNumber, string.Format(strMessage, args));
                    Object[] logWithLevelParams = new Object[1] { message };
                    // Format errors and exceptions from NLog are swallowed by the catch below, so
                    // a logging call never passes a failure back to its caller.
                    methodInfos[(int)level].Invoke(nlogg, logWithLevelParams);
                }
                catch (System.Exception e)
                {
                }
                finally
                {
                }
            }
        }


        /// <summary>
        /// The five level methods differ only in the level they pass to InternalLog, which logs
        /// through the named logger without a file prefix.
        /// </summary>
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
            // A new instance reports logging as disabled until Initialize runs.
            InitMembers();
        }
        private void p()
        {
        }

        protected void InitMembers()
        {
            nlogLib = null;
            methodInfos = null;
            loggerMap = null;
        }


        /// <summary>
        /// Must be called with the instance lock held, as Log and InternalLog do, because it reads
        /// and fills loggerMap.
        /// </summary>
        protected object 
        GetLogger(string strLoggerName)
        {
            if (null == loggerMap)
                return null;

            // A null or empty name goes to the default TPLogger.
            if (null == strLoggerName || string.Empty == strLoggerName)
                strLoggerName = NLogDefLoggerName;

            if (false == loggerMap.ContainsKey(strLoggerName))
            {
                object[] getLoggerParams = new object[1] { strLoggerName };
                // The first request for a name asks NLog for that logger and caches the result,
                // even a null one, so later calls skip the reflective lookup.
                object nloggerMObj = methodInfos[0].Invoke(null, getLoggerParams);

                loggerMap[strLoggerName] = nloggerMObj; ;
            }

            return loggerMap[strLoggerName];
        }

        protected void
        InternalLog(LogLevel level, string strLoggerName, string strMessage, params object[] args)
        {
            lock (this)
            {
                object nlogg = GetLogger(strLoggerName);
                if (null == nlogg)
                    return;

                if (((ushort)level < (ushort) LogLevel.Trace) || ((ushort) level > (ushort) LogLevel.Fatal))
                    return;

                try
                {
                    // Unlike Log, this message has no file prefix; the placeholders are filled
                    // from args.
                    Object[] logWithLevelParams = new Object[1] { string.Format(strMessage, args) };
                    methodInfos[(int)level].Invoke(nlogg, logWithLevelParams);
                }
                catch (System.Exception e)
                {
                }
                finally
                {
                }
            }
        }


        protected virtual void
        Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
        }

        public void
        Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
