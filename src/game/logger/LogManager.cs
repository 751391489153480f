using System;

namespace game.logger
{
	/// <summary>
	/// Entry point of the game's logging. Classes keep their logger in static fields, often before
	/// a manager is installed, so a logger asked for then forwards to whichever manager is
	/// installed later.
	/// </summary>
	public static class LogManager
	{
		public static ILogManager LogManagr { get; set; }

		public static Logger GetLogger(Type type)
		{
			return GetLogger(type.Name);
		}

		public static Logger GetLogger(string name)
		{
			return new ForwardingLogger(name, () => LogManagr, (manager, loggerName) => ((ILogManager) manager).GetLogger(loggerName));
		}

		public static bool IsTrace => LogManagr != null && LogManagr.IsTrace;

		public static void SetToDebug()
		{
			LogManagr?.SetToDebug();
		}
	}
}
