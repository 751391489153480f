using NLog;
using System;
using System.IO;
using System.Text;

namespace bento
{
    /// <summary>
    /// Only Write(string) and WriteLine(string) are overridden; each call becomes one log entry at the
    /// level given to the constructor.
    /// </summary>
    public class NLogTextWriter : TextWriter
    {
        private readonly NLog.LogLevel _logLevel;
        private readonly NLog.Logger _logger;
        private Encoding _encoding;

        public NLogTextWriter(NLog.LogLevel logLevel)
        {
            _logLevel = logLevel;
            _logger = NLog.LogManager.GetLogger("System Console");
        }

        public override void Write(string text)
        {
            _logger.Log(_logLevel, text);
        }

        public override void WriteLine(string text)
        {
            _logger.Log(_logLevel, text);
        }

        /// <summary>
        /// Returns whatever _encoding holds.
        /// </summary>
        public override Encoding Encoding => _encoding;
    }
}
