/*
 * Maps the program's Logger interface onto one named NLog logger: every overload forwards its
 * level, message, values and exception unchanged to the matching NLog call. Which calls reach the
 * file is decided by the rules NLogManager installs and changes, and message formatting is done
 * entirely by NLog. Overloads come in five levels, with zero to nine values, and with an exception
 * plus zero to three values.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using LogLevel = NLog.LogLevel;
using LogManager = NLog.LogManager;

namespace game.logger
{
	public class NLogger : game.logger.Logger
	{
		/// <summary>
		/// NLog keeps one logger per name, so every NLogger built for the same name writes through
		/// it and sees the same enabled levels.
		/// </summary>
		private NLog.Logger _logger;

		/// <summary>
		/// Only code in this assembly can construct it; NLogManager.GetLogger does so for a name or
		/// for a type's short Name, so types with equal short names in different namespaces log
		/// under one name.
		/// </summary>
		internal NLogger(string name)
		{
			_logger = NLog.LogManager.GetLogger(name);
		}

		/// <summary>
		/// Level filtering happens inside NLog: after SetToWarn enables only Warn through Fatal on
		/// every rule, Trace, Debug and Info here write nothing, and after SetToOff even Error is
		/// dropped.
		/// </summary>
		public void Trace(string log)
		{
			_logger.Trace(log);
		}
		
		public void Debug(string log)
		{
			_logger.Debug(log);
		}

		/// <summary>
		/// The file rule starts at Info, so until SetToTrace or SetToDebug is called only Info,
		/// Warn and Error entries reach the log file.
		/// </summary>
		public void Info(string log)
		{
			_logger.Info(log);
		}

		public void Warn(string log)
		{
			_logger.Warn(log);
		}

		public void Error(string log)
		{
			_logger.Error(log);
		}

		/// <summary>
		/// From here on the message is a template for NLog to fill, and formatting problems are
		/// left to NLog, whereas AndroidLogger catches them itself.
		/// </summary>
		public void Trace(string log, object val0)
		{
			_logger.Trace(log, val0);
		}

		public void Debug(string log, object val0)
		{
			_logger.Debug(log, val0);
		}

		public void Info(string log, object val0)
		{
			_logger.Info(log, val0);
		}

		public void Warn(string log, object val0)
		{
			_logger.Warn(log, val0);
		}

		public void Error(string log, object val0)
		{
			_logger.Error(log, val0);
		}

		/// <summary>
		/// Example: Info("{0} of {1}", 3, 5) writes the message "3 of 5", and the file layout puts
		/// the padded level, the time and the logger name padded to 20 characters before it.
		/// </summary>
		public void Trace(string log, object val0, object val1)
		{
			_logger.Trace(log, val0, val1);
		}

		public void Debug(string log, object val0, object val1)
		{
			_logger.Debug(log, val0, val1);
		}

		public void Info(string log, object val0, object val1)
		{
			_logger.Info(log, val0, val1);
		}

		public void Warn(string log, object val0, object val1)
		{
			_logger.Warn(log, val0, val1);
		}

		public void Error(string log, object val0, object val1)
		{
			_logger.Error(log, val0, val1);
		}

		/// <summary>
		/// Values are passed in the order given, so val0 fills the template's first hole, val1 the
		/// second, and so on.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2)
		{
			_logger.Trace(log, val0, val1, val2);
		}

		public void Debug(string log, object val0, object val1, object val2)
		{
			_logger.Debug(log, val0, val1, val2);
		}

		public void Info(string log, object val0, object val1, object val2)
		{
			_logger.Info(log, val0, val1, val2);
		}

		public void Warn(string log, object val0, object val1, object val2)
		{
			_logger.Warn(log, val0, val1, val2);
		}

		public void Error(string log, object val0, object val1, object val2)
		{
			_logger.Error(log, val0, val1, val2);
		}

		/// <summary>
		/// Each further group adds one value, up to val8.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2, object val3)
		{
			_logger.Trace(log, val0, val1, val2, val3);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3)
		{
			_logger.Debug(log, val0, val1, val2, val3);
		}

		public void Info(string log, object val0, object val1, object val2, object val3)
		{
			_logger.Info(log, val0, val1, val2, val3);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3)
		{
			_logger.Warn(log, val0, val1, val2, val3);
		}

		public void Error(string log, object val0, object val1, object val2, object val3)
		{
			_logger.Error(log, val0, val1, val2, val3);
		}

		public void Trace(string log, object val0, object val1, object val2, object val3, object val4)
		{
			_logger.Trace(log, val0, val1, val2, val3, val4);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3, object val4)
		{
			_logger.Debug(log, val0, val1, val2, val3, val4);
		}

		public void Info(string log, object val0, object val1, object val2, object val3, object val4)
		{
			_logger.Info(log, val0, val1, val2, val3, val4);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3, object val4)
		{
			_logger.Warn(log, val0, val1, val2, val3, val4);
		}

		public void Error(string log, object val0, object val1, object val2, object val3, object val4)
		{
			_logger.Error(log, val0, val1, val2, val3, val4);
		}

		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5)
		{
			_logger.Trace(log, val0, val1, val2, val3, val4, val5);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5)
		{
			_logger.Debug(log, val0, val1, val2, val3, val4, val5);
		}

		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5)
		{
			_logger.Info(log, val0, val1, val2, val3, val4, val5);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5)
		{
			_logger.Warn(log, val0, val1, val2, val3, val4, val5);
		}

		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5)
		{
			_logger.Error(log, val0, val1, val2, val3, val4, val5);
		}

		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
		{
			_logger.Trace(log, val0, val1, val2, val3, val4, val5, val6);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
		{
			_logger.Debug(log, val0, val1, val2, val3, val4, val5, val6);
		}

		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
		{
			_logger.Info(log, val0, val1, val2, val3, val4, val5, val6);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
		{
			_logger.Warn(log, val0, val1, val2, val3, val4, val5, val6);
		}

		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
		{
			_logger.Error(log, val0, val1, val2, val3, val4, val5, val6);
		}

		/// <summary>
		/// Within each group the five methods differ only in the NLog level method they call.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
		{
			_logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
		{
			_logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7);
		}

		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
		{
			_logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
		{
			_logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7);
		}

		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
		{
			_logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7);
		}

		/// <summary>
		/// Nine values, val0 to val8, is the largest plain-message group.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
		{
			_logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
		}

		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
		{
			_logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
		}

		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
		{
			_logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
		}

		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
		{
			_logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
		}

		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
		{
			_logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
		}




		/// <summary>
		/// The exception is the only argument, with no message text of its own.
		/// </summary>
		public void Trace(System.Exception e)
		{
			_logger.Trace(e);
		}

		public void Debug(System.Exception e)
		{
			_logger.Debug(e);
		}

		public void Info(System.Exception e)
		{
			_logger.Info(e);
		}

		public void Warn(System.Exception e)
		{
			_logger.Warn(e);
		}

		public void Error(System.Exception e)
		{
			_logger.Error(e);
		}



		/// <summary>
		/// The exception travels with the event, so the file layout's onexception section adds a
		/// line with the exception type, message, method, stack trace and data, followed by inner
		/// exceptions in short form up to ten levels deep.
		/// </summary>
		public void Trace(System.Exception e, string log)
		{
			_logger.Trace(e, log);
		}

		public void Debug(System.Exception e, string log)
		{
			_logger.Debug(e, log);
		}

		public void Info(System.Exception e, string log)
		{
			_logger.Info(e, log);
		}

		public void Warn(System.Exception e, string log)
		{
			_logger.Warn(e, log);
		}

		public void Error(System.Exception e, string log)
		{
			_logger.Error(e, log);
		}

		/// <summary>
		/// The exception comes first, then the template and its values; at most three values are
		/// offered alongside an exception.
		/// </summary>
		public void Trace(System.Exception e, string log, object val0)
		{
			_logger.Trace(e, log, val0);
		}

		public void Debug(System.Exception e, string log, object val0)
		{
			_logger.Debug(e, log, val0);
		}

		public void Info(System.Exception e, string log, object val0)
		{
			_logger.Info(e, log, val0);
		}

		public void Warn(System.Exception e, string log, object val0)
		{
			_logger.Warn(e, log, val0);
		}

		public void Error(System.Exception e, string log, object val0)
		{
			_logger.Error(e, log, val0);
		}

		public void Trace(System.Exception e, string log, object val0, object val1)
		{
			_logger.Trace(e, log, val0, val1);
		}

		public void Debug(System.Exception e, string log, object val0, object val1)
		{
			_logger.Debug(e, log, val0, val1);
		}

		public void Info(System.Exception e, string log, object val0, object val1)
		{
			_logger.Info(e, log, val0, val1);
		}

		public void Warn(System.Exception e, string log, object val0, object val1)
		{
			_logger.Warn(e, log, val0, val1);
		}

		public void Error(System.Exception e, string log, object val0, object val1)
		{
			_logger.Error(e, log, val0, val1);
		}

		/// <summary>
		/// Three values with an exception is the largest exception group; the template is filled
		/// the same way as in the plain-message overloads.
		/// </summary>
		public void Trace(System.Exception e, string log, object val0, object val1, object val2)
		{
			_logger.Trace(e, log, val0, val1, val2);
		}

		public void Debug(System.Exception e, string log, object val0, object val1, object val2)
		{
			_logger.Debug(e, log, val0, val1, val2);
		}

		public void Info(System.Exception e, string log, object val0, object val1, object val2)
		{
			_logger.Info(e, log, val0, val1, val2);
		}

		public void Warn(System.Exception e, string log, object val0, object val1, object val2)
		{
			_logger.Warn(e, log, val0, val1, val2);
		}

		public void Error(System.Exception e, string log, object val0, object val1, object val2)
		{
			_logger.Error(e, log, val0, val1, val2);
		}
	}
}
