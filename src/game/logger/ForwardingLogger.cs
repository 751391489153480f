/*
 * Logger whose target can change at run time. On each entry it asks currentManager for the manager
 * in force, reuses the cached target logger while that is the same object, and fetches a new one
 * through getLogger when it differs. While no manager exists, entries at INFO or above go to
 * standard error and lower ones are dropped.
 */
using System;

namespace game.logger
{
	/// <summary>
	/// Logger handing each entry to the logger of the manager installed at the time, or to the console while
	/// none is installed.
	/// </summary>
	public class ForwardingLogger : SimpleLogger
	{
		private readonly Func<object> _currentManager;

		private readonly Func<object, string, Logger> _getLogger;

		private object _manager;

		private Logger _logger;

		public ForwardingLogger(string name, Func<object> currentManager, Func<object, string, Logger> getLogger) : base(name)
		{
			_currentManager = currentManager;
			_getLogger = getLogger;
		}

		protected override void Log(Exception e, LogLevel logLevel, string log = null, object[] vals = null)
		{
			var manager = _currentManager();
			if (manager == null)
			{
				if (logLevel.Ordinal >= LogLevel.INFO.Ordinal)
				{
					Console.Error.WriteLine("{0} {1}: {2}{3}", logLevel, Name, Format(log, vals), e != null ? " " + e : "");
				}
				return;
			}
			// Reference comparison, so installing a different manager object makes the next entry
			// fetch a fresh logger.
			if (manager != _manager)
			{
				_logger = _getLogger(manager, Name);
				_manager = manager;
			}
			var text = Format(log, vals);
			// A level matching none of these branches, such as OFF, is dropped.
			if (logLevel == LogLevel.TRACE)
			{
				if (e == null) _logger.Trace(text); else _logger.Trace(e, text);
			}
			else if (logLevel == LogLevel.DEBUG)
			{
				if (e == null) _logger.Debug(text); else _logger.Debug(e, text);
			}
			else if (logLevel == LogLevel.INFO)
			{
				if (e == null) _logger.Info(text); else _logger.Info(e, text);
			}
			else if (logLevel == LogLevel.WARN)
			{
				if (e == null) _logger.Warn(text); else _logger.Warn(e, text);
			}
			else if (logLevel == LogLevel.ERROR)
			{
				if (e == null) _logger.Error(text); else _logger.Error(e, text);
			}
		}

		private static string Format(string log, object[] vals)
		{
			// With no values the text is used as is, so braces in it need no escaping; a null text
			// becomes empty.
			if (log == null || vals == null)
			{
				return log ?? "";
			}
			try
			{
				return string.Format(log, vals);
			}
			catch (FormatException)
			{
				// A template that does not fit its values, such as "{1}" with one value, falls
				// back to the text followed by the values joined with spaces.
				return string.Join(" ", log, string.Join(" ", vals));
			}
		}
	}
}
