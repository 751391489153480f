using System;
using System.IO;
using System.Text;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace game.logger
{
	public class NLogManager : ILogManager
	{
		private NLog.Logger _testLogger;

		/// <param name="redirectConsole">true to redirect console output to NLog logger</param>
		public NLogManager(bool redirectConsole = true)
		{
			// Logs go to the app-specific external files folder, which needs no storage
			// permission; this needs the Android application context to be ready, so the manager
			// must be built after app startup.
			String fileRoot = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath);
			var config = new NLog.Config.LoggingConfiguration();
			// The file is emptied on each start and held open for speed, so only the current
			// session's log is kept.
			var logfile = new NLog.Targets.FileTarget("fileTarget")
			{
				FileName = $"{fileRoot}/log_yuppiepsycho.txt",
				DeleteOldFileOnStartup = true,
				KeepFileOpen = true,
				Encoding = Encoding.UTF8
			};

			logfile.Layout = "${pad:padding=5:inner=${level}} [${time}] : ${pad:padding=20:inner=${logger}}:  ${message}" + // log message to be displayed
			                   "${onexception:inner=${newline}Exception => " + // when exception logged
			                   "${onexception:${exception:format=type,message,method,StackTrace,Data:innerFormat=shortType,message,method:maxInnerExceptionLevel=10}}";

			config.AddTarget(logfile);

			// Starts at Info for every logger name; SetLevel later changes the levels on this same
			// rule.
			config.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Info, logfile));

			// Apply config           
			NLog.LogManager.Configuration = config;
			
			if (redirectConsole)
			{
				// Console output from this point on goes through NLog, standard output at Info and
				// the error stream at Error, so it obeys the same level switching.
				Console.SetOut(new NLogTextWriter(NLog.LogLevel.Info));
				Console.SetError(new NLogTextWriter(NLog.LogLevel.Error));
			}
		}


		public game.logger.Logger GetLogger(Type type)
		{
			return GetLogger(type.Name);
		}
		
		public game.logger.Logger GetLogger(string name)
		{
			return new NLogger(name);
		}

		private NLog.Logger GetTestLogger()
		{
			if (_testLogger == null)
			{
				_testLogger = NLog.LogManager.GetLogger("NLogManager");
			}

			return _testLogger;
		}

		/// <summary>
		/// True while SetToOff has NLog's logging disabled.
		/// </summary>
		public bool IsOff => !NLog.LogManager.IsLoggingEnabled();

		public bool IsTrace => GetTestLogger().IsTraceEnabled;
		
		public bool IsDebug => GetTestLogger().IsDebugEnabled;

		public bool IsInfo => GetTestLogger().IsInfoEnabled;

		public bool IsWarn => GetTestLogger().IsWarnEnabled;

		public bool IsError => GetTestLogger().IsErrorEnabled;


		public void SetToTrace()
		{
			SetLevel(NLog.LogLevel.Trace);
		}
		
		public void SetToDebug()
		{
			SetLevel(NLog.LogLevel.Debug);
		}

		public void SetToInfo()
		{
			SetLevel(NLog.LogLevel.Info);
		}

		public void SetToWarn()
		{
			SetLevel(NLog.LogLevel.Warn);
		}

		public void SetToError()
		{
			SetLevel(NLog.LogLevel.Error);
		}
		
		public void SetToOff()
		{
			SetLevel(NLog.LogLevel.Off);
		}

		private void SetLevel(NLog.LogLevel level)
		{
			// Off disables the whole of NLog instead of changing the rule levels, so the levels
			// kept on the rules come back when a later call re-enables logging.
			if (level == NLog.LogLevel.Off)
			{
				//turn off all logging (so even the error level logs will be disabled) by disabling logging
				NLog.LogManager.DisableLogging();
				NLog.LogManager.ReconfigExistingLoggers();
				
				return;
			}


			// NLog counts the disabling calls, so one enabling call per SetToOff is needed.
			while (!NLog.LogManager.IsLoggingEnabled())
			{
				NLog.LogManager.EnableLogging();
			}

			// Each rule is set to a contiguous range: everything below the chosen level is off and
			// everything from it up to Fatal is on. For example, Warn leaves Trace, Debug and Info
			// off and Warn, Error and Fatal on.
			foreach (var lr in NLog.LogManager.Configuration.LoggingRules)
			{
				for (int i = NLog.LogLevel.Trace.Ordinal; i < level.Ordinal; i++)
				{
					lr.DisableLoggingForLevel(NLog.LogLevel.FromOrdinal(i));
				}

				for (int i = level.Ordinal; i <= NLog.LogLevel.Fatal.Ordinal; i++)
				{
					lr.EnableLoggingForLevel(NLog.LogLevel.FromOrdinal(i));
				}
			}
			
			// Loggers that already exist only pick up the changed rules after this reconfiguration
			// call.
			NLog.LogManager.ReconfigExistingLoggers();
		}
	}



	/// <summary>
	/// Console writer that turns each WriteLine and Write of a string into one NLog entry at a
	/// fixed level under the "System Console" logger name.
	/// </summary>
	public class NLogTextWriter : TextWriter
	{
		private readonly NLog.Logger _logger;
		private readonly NLog.LogLevel _logLevel;
		private Encoding _encoding;

		public NLogTextWriter(NLog.LogLevel logLevel)
		{
			_logLevel = logLevel;
			_logger =  NLog.LogManager.GetLogger("System Console");
		}

		public override void WriteLine(string text)
		{
			_logger.Log(_logLevel, text);
		}

		public override void Write(string text)
		{
			_logger.Log(_logLevel, text);
		}

		public override Encoding Encoding => _encoding;
	}

}
