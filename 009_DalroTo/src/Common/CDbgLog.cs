/*
 * Forwards diagnostic messages to NLog, which it loads at run time by reflection from NLog.dll in
 * the folder of the executing assembly, so no compile-time reference to NLog is needed. One shared
 * instance, created with the type, is reached through GetInstance. Initialize must run before Log
 * writes anything. Until then, or after any failure in Initialize, the logger field stays null and
 * Log returns at once. Both methods lock the instance, so a Log call never sees a half-built set
 * of method handles.
 */
using System;
using System.Reflection;
using System.Security.Permissions;

namespace DalroTo.Common
{
    public class CDbgLog : IDisposable
    {
        private Assembly m_NLog;
        /// <summary>
        /// The logger object returned by LogManager.GetLogger; null means logging is off, and it is
        /// the only field Log checks before writing.
        /// </summary>
        private Object m_Logger;
        /// <summary>
        /// Reflected Logger methods that take one string, one per level; Log invokes them on
        /// m_Logger.
        /// </summary>
        private MethodInfo m_LogTrace;
        private MethodInfo m_LogInfo;
        private MethodInfo m_LogWarn;
        private MethodInfo m_LogError;
        private MethodInfo m_LogFatal;

        #region Singleton

        /// <summary>
        /// Built during type initialization; the constructor is not public, so GetInstance is the
        /// way to reach the logger.
        /// </summary>
        static CDbgLog m_Instance = new CDbgLog();

        public static CDbgLog GetInstance()
        {
            return m_Instance;
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            lock(this)
            {
                // Clears any earlier state first, so a repeated call starts from nothing and a
                // failure below leaves logging off.
                InitMembers();

                try
                {
                    String appPath = Assembly.GetExecutingAssembly().Location;
                    // Cuts the file name off the path: C:\App\DalroTo.dll gives C:\App\ and then
                    // C:\App\NLog.dll. A path with no backslash, or one only at index 0, returns
                    // with logging left off.
                    int pos = appPath.LastIndexOf('\\');
                    if (pos <= 0)
                    {
                        return;
                    }
                    appPath = appPath.Substring(0, pos + 1) + "NLog.dll";
                    m_NLog = Assembly.LoadFile(appPath);

                    Module module = m_NLog.GetModule("NLog.dll");
                    Type typeLogManager = module.GetType("NLog.LogManager");
                    Type typeLogger = module.GetType("NLog.Logger");
                    Type[] typeParams = { typeof(String) };

                    MethodInfo logGetLogger = typeLogManager.GetMethod("GetLogger", typeParams);
                    Object[] paramGetLogger = { "TpNativeLogger" };
                    Object logger = logGetLogger.Invoke(null, paramGetLogger);
                    // A null logger counts as failure, so everything is reset and Log stays a
                    // no-op.
                    if (logger == null)
                    {
                        InitMembers();
                        return;
                    }
                    m_Logger = logger;

                    m_LogTrace = typeLogger.GetMethod("Trace", typeParams);
                    m_LogInfo = typeLogger.GetMethod("Info", typeParams);
                    m_LogWarn = typeLogger.GetMethod("Warn", typeParams);
                    m_LogError = typeLogger.GetMethod("Error", typeParams);
                    m_LogFatal = typeLogger.GetMethod("Fatal", typeParams);
                }
                catch (Exception)
                {
                    // Any exception while loading or reflecting turns logging off here instead of
                    // reaching the caller.
                    InitMembers();
                }
            }
        }

        public void Log(String fileName, Int32 lineNumber,
            LogLevel level, String message, params Object[] args)
        {
            lock(this)
            {
                if (m_Logger == null)
                {
                    return;
                }

                try
                { 
                    // Formats the message first, then prefixes the source position: Log("a.cs",
                    // 12, LogLevel.Info, "x={0}", 5) sends "a.cs:12 x=5". A bad format string
                    // throws here and is swallowed, so nothing is written.
                    String text = String.Format(message, args);
                    String prefix = String.Format("{0}:{1} {2}", fileName, lineNumber, text);

                    try
                    { 
                        // A level outside these five writes nothing. An exception from the
                        // reflected call, including one from a null method handle, is swallowed,
                        // so logging never breaks the caller.
                        switch(level)
                        {
                            case LogLevel.Trace:  
                            {
                                Object[] param = { prefix };
                                m_LogTrace.Invoke(m_Logger, param);
                                break;
                            }

                            case LogLevel.Info: 
                            {
                                Object[] param = { prefix };
                                m_LogInfo.Invoke(m_Logger, param);
                                break;
                            }

                            case LogLevel.Warn: 
                            {
                                Object[] param = { prefix };
                                m_LogWarn.Invoke(m_Logger, param);
                                break;
                            }

                            case LogLevel.Error: 
                            {
                                Object[] param = { prefix };
                                m_LogError.Invoke(m_Logger, param);
                                break;
                            }

                            case LogLevel.Fatal: 
                            {
                                Object[] param = { prefix };
                                m_LogFatal.Invoke(m_Logger, param);
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }           
            }
        }
        #endregion

        #region Constructor/Destructor
        CDbgLog()
        {
            InitMembers();
        }

        #region IDisposable Members

        void InitMembers()
        { 
            m_NLog = null;
            m_Logger = null;                                        

            m_LogTrace = null;
            m_LogInfo = null;
            m_LogWarn = null;
            m_LogError = null;
            m_LogFatal = null;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
