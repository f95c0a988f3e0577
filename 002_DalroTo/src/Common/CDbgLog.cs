/*
 * Gives the process one logger that, on Initialize, loads NLog.dll from the folder of the
 * executing assembly and binds LogManager.GetLogger and the Logger level methods through
 * reflection. The static constructor makes the only instance, which GetInstance returns. Until
 * Initialize succeeds, m_Logger stays null and Log does nothing. Initialize and Log both lock on
 * the instance and both swallow every exception, so a failed load leaves logging off and a failed
 * call drops the message.
 */
namespace DalroTo.Common
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;

    public class CDbgLog : IDisposable
    {
        private Assembly m_NLog;
        private static CDbgLog m_Instance;
        /// <summary>
        /// The NLog Logger object. Log tests it for null, so it also serves as the flag that
        /// initialization succeeded.
        /// </summary>
        private object m_Logger;
        /// <summary>
        /// Each of the five MethodInfo fields holds the Logger overload that takes one string, one
        /// per level. They are filled only after GetLogger returns a non-null logger.
        /// </summary>
        private MethodInfo m_LogTrace;
        private MethodInfo m_LogInfo;
        private MethodInfo m_LogWarn;
        private MethodInfo m_LogError;
        private MethodInfo m_LogFatal;

        /// <summary>
        /// Runs once before the class is first used, so GetInstance never returns null.
        /// </summary>
        static CDbgLog()
        {
            m_Instance = new CDbgLog();
        }

        private CDbgLog()
        {
            this.InitMembers();
        }

        /// <summary>
        /// Releases nothing; the loaded assembly and the logger references are left as they are.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public static CDbgLog GetInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// Returns the object to the unloaded state. Initialize calls it first and again on any
        /// failure, so a load that stops part way leaves m_Logger null and Log silent.
        /// </summary>
        private void InitMembers()
        {
            this.m_NLog = null;
            this.m_Logger = null;
            this.m_LogTrace = null;
            this.m_LogInfo = null;
            this.m_LogWarn = null;
            this.m_LogError = null;
            this.m_LogFatal = null;
        }

        public void Initialize()
        {
            // The lock keeps Log from running against fields that Initialize is still setting.
            // Calling Initialize again reloads everything from scratch.
            Monitor.Enter(this);
            this.InitMembers();
            try
            {
                string valueOrDefault = Assembly.GetExecutingAssembly().Location;
                // For a location of C:\app\bin\Tool.dll the last backslash is at index 10, so
                // Substring(0, 11) gives C:\app\bin\ and the path becomes C:\app\bin\NLog.dll. An
                // index of 0 or -1 skips loading and leaves logging off.
                int index = valueOrDefault.LastIndexOf('\\');
                if (index > 0)
                {
                    valueOrDefault = string.Concat(new object[] { valueOrDefault.Substring(0, index + 1), "NLog.dll" });
                    Assembly assembly = Assembly.LoadFile(valueOrDefault);
                    this.m_NLog = assembly;
                    Module module = assembly.GetModule("NLog.dll");
                    Type type = module.GetType("NLog.LogManager");
                    Type type2 = module.GetType("NLog.Logger");
                    // One parameter list holding a single string type serves both the GetLogger
                    // lookup and every level-method lookup below.
                    Type[] types = new Type[] { typeof(string) };
                    MethodInfo method = type.GetMethod("GetLogger", types);
                    object[] parameters = new object[] { "TpNativeLogger" };
                    this.m_Logger = method.Invoke(null, parameters);
                    if (this.m_Logger == null)
                    {
                        this.InitMembers();
                    }
                    else
                    {
                        this.m_LogTrace = type2.GetMethod("Trace", types);
                        this.m_LogInfo = type2.GetMethod("Info", types);
                        this.m_LogWarn = type2.GetMethod("Warn", types);
                        this.m_LogError = type2.GetMethod("Error", types);
                        this.m_LogFatal = type2.GetMethod("Fatal", types);
                    }
                }
            }
            catch (Exception)
            {
                this.InitMembers();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Log(string fileName, int lineNumber, LogLevel level, string message, params object[] args)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_Logger != null)
                {
                    string str = string.Format(message, args);
                    string str2 = string.Format("{0}:{1} {2}", fileName, lineNumber, str);
                    switch (level)
                    {
                        case LogLevel.Trace:
                        {
                            object[] objArray2 = new object[] { str2 };
                            this.m_LogTrace.Invoke(this.m_Logger, objArray2);
                            break;
                        }
                        case LogLevel.Info:
                        {
                            object[] objArray3 = new object[] { str2 };
                            this.m_LogInfo.Invoke(this.m_Logger, objArray3);
                            break;
                        }
                        case LogLevel.Warn:
                        {
                            object[] objArray4 = new object[] { str2 };
                            this.m_LogWarn.Invoke(this.m_Logger, objArray4);
                            break;
                        }
                        case LogLevel.Error:
                        {
                            object[] objArray5 = new object[] { str2 };
                            this.m_LogError.Invoke(this.m_Logger, objArray5);
                            break;
                        }
                        case LogLevel.Fatal:
                        {
                            object[] objArray6 = new object[] { str2 };
                            this.m_LogFatal.Invoke(this.m_Logger, objArray6);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
