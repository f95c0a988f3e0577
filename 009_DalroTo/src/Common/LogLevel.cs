namespace DalroTo.Common
{
    /// <summary>
    /// Levels of CDbgLog.Log. The callers use several spellings for the same level; each alias
    /// carries the value of its level, so that CDbgLog's switch logs it.
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4,

        Debug = Trace,
        debug = Trace,
        DEBUG = Trace,
        isDebug = Trace,
        Verbose = Trace,
        isVerbose = Trace,
        ELL_SML = Trace,
        eFunctionCall = Trace,

        INFO = Info,
        info = Info,
        ELL_MED = Info,

        Warning = Warn,
        WARNING = Warn,
        warning = Warn,
        isWarning = Warn,

        ERROR = Error,
        error = Error,
        isError = Error,
        eError = Error,
        ELL_ERR = Error
    }
}
