/*
 * Implements the app's ILogManager on NLog. The constructor installs one configuration with a
 * UTF-8 file target in the app's external files folder and a catch-all rule from Debug upward. It
 * can also reroute Console output into NLog. Loggers are handed out as NLogger wrappers by name.
 * Level queries read one lazily fetched NLog logger. The SetTo methods rewrite every rule's levels
 * and then reconfigure existing loggers so the change applies at once.
 */
using NLog.Config;
using NLog.Targets;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace bento
{
    public class NLogManager : ILogManager
    {
        /// <summary>
        /// Fetched by whichever level property is read first and then reused; it serves only to ask
        /// NLog which levels are enabled.
        /// </summary>
        private NLog.Logger _testLogger;

        public NLogManager(bool redirectConsole = true)
        {

            // GetExternalFilesDir(null) gives the app-specific external storage folder;
            // Path.Combine with a single argument returns it unchanged.
            var folder = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath);

            var config = new LoggingConfiguration();

            // Each run starts with an empty log file, and the file stays open between writes
            // instead of being reopened for each entry.
            var fileTarget = new FileTarget("fileTarget")
            {
                FileName = string.Format("{0}/log_bento.txt", folder),
                DeleteOldFileOnStartup = true,
                KeepFileOpen = true,
                Encoding = Encoding.UTF8
            };
            // Level and logger name are padded to widths 5 and 20 so columns line up; the
            // onexception part adds exception details on a new line only when an entry carries an
            // exception, going down to 10 inner exceptions.
            fileTarget.Layout = "${pad:padding=5:inner=${level}} [${time}] : ${pad:padding=20:inner=${logger}}:  ${message}" +
                "${onexception:inner=${newline}Exception => ${onexception:${exception:format=type,message,method,StackTrace,Data:innerFormat=shortType,message,method:maxInnerExceptionLevel=10}}";
            config.AddTarget(fileTarget);
            // "*" matches every logger name, so all loggers write to the file; Trace entries are
            // dropped until SetToTrace widens the rule.
            var rule1 = new LoggingRule("*", NLog.LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(rule1);

            // Assigning the configuration activates it for all NLog loggers, including ones
            // obtained later.
            NLog.LogManager.Configuration = config;

            if (redirectConsole)
            {
                // Console.Out lines become Info entries and Console.Error lines become Error
                // entries, both under the "System Console" logger.
                Console.SetOut(new NLogTextWriter(NLog.LogLevel.Info));
                Console.SetError(new NLogTextWriter(NLog.LogLevel.Error));
            }

        }


        public Logger GetLogger(Type type)
        {
            // Uses the short type name, without namespace, as the logger name.
            return GetLogger(type.Name);
        }

        public Logger GetLogger(string name)
        {
            // Creates a new wrapper on each call; nothing is cached here.
            return new NLogger(name);
        }

        /// <summary>
        /// True when not even Fatal is enabled, that is when logging is off.
        /// </summary>
        public bool IsOff
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return !_testLogger.IsFatalEnabled;
            }
        }

        public bool IsTrace
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return _testLogger.IsTraceEnabled;
            }
        }

        public bool IsDebug
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return _testLogger.IsDebugEnabled;
            }
        }

        public bool IsInfo
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return _testLogger.IsInfoEnabled;
            }
        }

        public bool IsWarn
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return _testLogger.IsWarnEnabled;
            }
        }

        public bool IsError
        {
            get
            {
                if (_testLogger == null)
                {
                    _testLogger = NLog.LogManager.GetLogger(nameof(NLogManager));
                }
                return _testLogger.IsErrorEnabled;
            }
        }

        public void SetToTrace()
        {
            this.SetLevel(NLog.LogLevel.Trace);
        }

        public void SetToDebug()
        {
            this.SetLevel(NLog.LogLevel.Debug);
        }

        public void SetToInfo()
        {
            this.SetLevel(NLog.LogLevel.Info);
        }

        public void SetToWarn()
        {
            this.SetLevel(NLog.LogLevel.Warn);
        }

        public void SetToError()
        {
            this.SetLevel(NLog.LogLevel.Error);
        }

        public void SetToOff()
        {
            this.SetLevel(NLog.LogLevel.Off);
        }

        /// <summary>
        /// Off disables logging globally; any other level re-enables it and sets every rule to that
        /// level up to Fatal.
        /// </summary>
        private void SetLevel(NLog.LogLevel level)
        {
            if (level == NLog.LogLevel.Off)
            {
                // Rules are left untouched here; only NLog's global switch goes off.
                NLog.LogManager.DisableLogging();
            }
            else
            {
                // Step 1. Turn ON all the logging configurations
                if (!NLog.LogManager.IsLoggingEnabled())
                {
                    NLog.LogManager.EnableLogging();
                }

                // Step 2. Enable every level from the requested one up to Fatal, and none below it.
                foreach (var rule in NLog.LogManager.Configuration.LoggingRules)
                {
                    // Clearing Trace through Fatal first drops levels left over from an earlier,
                    // lower setting. Example with SetToWarn: ordinals 3 (Warn) to 5 (Fatal) are
                    // re-enabled, while Trace, Debug and Info stay off.
                    rule.DisableLoggingForLevels(NLog.LogLevel.Trace, NLog.LogLevel.Fatal);
                    for (var i = level.Ordinal; i <= NLog.LogLevel.Fatal.Ordinal; i++)
                    {
                        rule.EnableLoggingForLevel(NLog.LogLevel.FromOrdinal(i));
                    }
                };
            }

            // Step 3. Call the ReconfigExistingLoggers method
            // to re-read the configuration.
            NLog.LogManager.ReconfigExistingLoggers();
        }
    }
}
