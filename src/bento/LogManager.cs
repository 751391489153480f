using System;

namespace bento
{
    /// <summary>
    /// The shell app's logger: the game's logger interface under the shell's namespace.
    /// </summary>
    public interface Logger : game.logger.Logger
    {
    }

    /// <summary>
    /// Gives named loggers and controls the global log level.
    /// </summary>
    public interface ILogManager
    {
        Logger GetLogger(Type type);

        Logger GetLogger(string name);

        bool IsOff { get; }

        bool IsTrace { get; }

        bool IsDebug { get; }

        bool IsInfo { get; }

        bool IsWarn { get; }

        bool IsError { get; }

        void SetToOff();

        void SetToTrace();

        void SetToDebug();

        void SetToInfo();

        void SetToWarn();

        void SetToError();
    }

    /// <summary>
    /// Entry point of the shell's logging; loggers asked for before a manager is installed forward
    /// to the one installed later.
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
            return new ForwardingLogger(name);
        }

        private class ForwardingLogger : game.logger.ForwardingLogger, Logger
        {
            public ForwardingLogger(string name)
                : base(name, () => LogManagr, (manager, loggerName) => ((ILogManager) manager).GetLogger(loggerName))
            {
            }
        }
    }

    /// <summary>
    /// Log levels, ordered by Ordinal; each level is a single instance.
    /// </summary>
    public class LogLevel
    {
        public static readonly LogLevel TRACE = new LogLevel(0);
        public static readonly LogLevel DEBUG = new LogLevel(1);
        public static readonly LogLevel INFO = new LogLevel(2);
        public static readonly LogLevel WARN = new LogLevel(3);
        public static readonly LogLevel ERROR = new LogLevel(4);
        public static readonly LogLevel OFF = new LogLevel(5);

        public int Ordinal { get; }

        private LogLevel(int ordinal)
        {
            Ordinal = ordinal;
        }
    }

    /// <summary>
    /// Logger that routes every call to one Log method taking the shell's log level.
    /// </summary>
    public abstract class SimpleLogger : game.logger.SimpleLogger, Logger
    {
        protected SimpleLogger(string name) : base(name)
        {
        }

        protected abstract void Log(Exception e, LogLevel logLevel, string log = null, object[] vals = null);

        protected sealed override void Log(Exception e, game.logger.LogLevel logLevel, string log = null, object[] vals = null)
        {
            Log(e, logLevel.Ordinal switch
            {
                0 => LogLevel.TRACE,
                1 => LogLevel.DEBUG,
                2 => LogLevel.INFO,
                3 => LogLevel.WARN,
                4 => LogLevel.ERROR,
                _ => LogLevel.OFF
            }, log, vals);
        }
    }

    /// <summary>
    /// Log manager whose loggers all share one global level.
    /// </summary>
    public abstract class SimpleLogManager : ILogManager
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.INFO;

        public abstract Logger GetLogger(string name);

        public Logger GetLogger(Type type)
        {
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
