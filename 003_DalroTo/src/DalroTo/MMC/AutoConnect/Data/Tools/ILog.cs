/*
 * Logging contract for leveled messages and for exceptions, each tagged with the caller's member
 * name.
 */
using System;

namespace DalroTo.MMC.AutoConnect.Data.Tools
{
	/// <summary>
	/// ILog interface.
	/// </summary>
	public interface ILog
	{
		void Log(LogLevel level, string memberName, string message, params object[] argument);

		void Error(Exception x, string memberName, string message, params object[] args);
	}
}
