using System;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// IFuture interface.
	/// </summary>
	public interface IFuture
	{
		/// <summary>
		/// Callers poll this before reading a result that may still be computed.
		/// </summary>
		bool IsReady { get; }
	}

	/// <summary>
	/// ILog interface.
	/// </summary>
	public interface ILog
	{
		void Log(LogLevel level, string memberName, string message, params object[] argument);

		void Error(Exception x, string memberName, string message, params object[] args);
	}

	/// <summary>
	/// IProtocolLog interface.
	/// </summary>
	public interface IProtocolLog : ILog, IDisposable
	{
		/// <summary>
		/// Path of the file the log writes to; the log owns that file and is released through
		/// Dispose.
		/// </summary>
		string FilePath { get; }
	}

	/// <summary>
	/// WorkerDelegate delegate.
	/// </summary>
	public delegate TOut WorkerDelegate<TOut, TIn>(TIn param);
}
