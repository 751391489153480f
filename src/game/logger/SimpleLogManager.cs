/*
 * Base log manager whose loggers share one static level. Each Is property holds when the set
 * level's ordinal is at or below that level's ordinal, so a setting with a lower ordinal enables
 * more checks.
 */
using System;

namespace game.logger
{
	/// <summary>
	/// Log manager whose loggers all share one global level.
	/// </summary>
	public abstract class SimpleLogManager : ILogManager
	{
		/// <summary>
		/// Static, so the level is shared by every subclass and instance: any SetTo call affects
		/// all of them.
		/// </summary>
		public static LogLevel LogLevel { get; set; } = LogLevel.INFO;

		public abstract Logger GetLogger(string name);

		public Logger GetLogger(Type type)
		{
			// Loggers for a type are named by its short name, without the namespace.
			return GetLogger(type.Name);
		}

		public bool IsOff => LogLevel == LogLevel.OFF;

		public bool IsTrace => LogLevel.Ordinal <= LogLevel.TRACE.Ordinal;

		public bool IsDebug => LogLevel.Ordinal <= LogLevel.DEBUG.Ordinal;

		public bool IsInfo => LogLevel.Ordinal <= LogLevel.INFO.Ordinal;

		public bool IsWarn => LogLevel.Ordinal <= LogLevel.WARN.Ordinal;

		public bool IsError => LogLevel.Ordinal <= LogLevel.ERROR.Ordinal;

		public void SetToOff() => LogLevel = LogLevel.OFF;

		public void SetToTrace() => LogLevel = LogLevel.TRACE;

		public void SetToDebug() => LogLevel = LogLevel.DEBUG;

		public void SetToInfo() => LogLevel = LogLevel.INFO;

		public void SetToWarn() => LogLevel = LogLevel.WARN;

		public void SetToError() => LogLevel = LogLevel.ERROR;
	}
}
