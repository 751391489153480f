using System;

namespace game.logger
{
    /// <summary>
    /// Gives named loggers and controls the global log level. The Is* properties report the current
    /// level.
    /// </summary>
    public interface ILogManager
    {
        /// <summary>
        /// Get a logger
        /// </summary>
        /// <param name="type">the class using the logs</param>
        public Logger GetLogger(Type type);

        /// <summary>
        /// Get a logger 
        /// </summary>
        /// <param name="name">the full logger class name</param>
        public Logger GetLogger(string name);

        /// <summary>
        /// Reports whether logging is switched off entirely.
        /// </summary>
        public bool IsOff { get; }

        public bool IsTrace { get; }

        public bool IsDebug { get; }

        public bool IsInfo { get; }

        public bool IsWarn { get; }

        public bool IsError { get; }

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToOff();

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToTrace();

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToDebug();

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToInfo();

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToWarn();

        /// <summary>
        /// Set the log level to the wished one
        /// </summary>
        public void SetToError();
    }
}
