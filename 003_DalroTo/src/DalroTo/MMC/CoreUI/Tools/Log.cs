using System;
using NLog;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// The log of the MMC parts, written through NLog (logger "DalroTo.MMC"). The member name, where
	/// given, prefixes the message; messages are not format strings.
	/// </summary>
	public class Log
	{
		private static readonly Logger logger = LogManager.GetLogger("DalroTo.MMC");

		protected Log()
		{
		}

		private static string Text(string message, string memberName)
		{
			return string.IsNullOrEmpty(memberName) ? message : memberName + ": " + message;
		}

		public static void Trace(string message, string memberName = null) { logger.Trace(Text(message, memberName)); }

		public static void Debug(string message, string memberName = null) { logger.Debug(Text(message, memberName)); }

		public static void Info(string message, string memberName = null) { logger.Info(Text(message, memberName)); }

		public static void Warn(string message, string memberName = null) { logger.Warn(Text(message, memberName)); }

		public static void Fatal(string message, string memberName = null) { logger.Fatal(Text(message, memberName)); }

		public static void Err(string message, string memberName = null) { logger.Error(Text(message, memberName)); }

		public static void Err(Exception ex, string message = null, string memberName = null)
		{
			logger.Error(ex, Text(message ?? ex?.Message, memberName));
		}
	}
}
