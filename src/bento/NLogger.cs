/*
 * Logger implementation that forwards every call to an NLog logger of the same name, so NLog's own
 * configuration decides levels, targets and layout. Unlike AndroidLogger, it has no
 * SimpleLogManager level check, no string.Format step and no clearing of argument arrays; the
 * message template and values go to NLog unchanged. The members form a grid of five levels, Trace
 * to Error, times each supported argument shape, one line per pair.
 */
using System;
using System.Diagnostics;
using NLog;
using NLog.Targets;
using NLog.Config;

namespace bento
{
    public class NLogger : Logger
    {
        /// <summary>
        /// Resolved once in the constructor and used by every method; NLog rules that match the
        /// logger name select its targets.
        /// </summary>
        NLog.Logger _logger;

        /// <summary>
        /// Internal, so instances come only from code in this assembly; the name goes to NLog as it
        /// is, without the prefix that AndroidLogger adds.
        /// </summary>
        internal NLogger(string name)
        {
            _logger = NLog.LogManager.GetLogger(name);
        }

        /// <summary>
        /// Message-only forms: the string goes to NLog as the message with no values attached.
        /// </summary>
        public void Trace(string log) { _logger.Trace(log); }
        public void Debug(string log) { _logger.Debug(log); }
        public void Info(string log) { _logger.Info(log); }
        public void Warn(string log) { _logger.Warn(log); }
        public void Error(string log) { _logger.Error(log); }
        /// <summary>
        /// From here on, each group of five takes one more positional value, up to nine; the values
        /// are handed to NLog, which fills the message's placeholders in order.
        /// </summary>
        public void Trace(string log, object val0) { _logger.Trace(log, val0); }
        public void Debug(string log, object val0) { _logger.Debug(log, val0); }
        public void Info(string log, object val0) { _logger.Info(log, val0); }
        public void Warn(string log, object val0) { _logger.Warn(log, val0); }
        public void Error(string log, object val0) { _logger.Error(log, val0); }
        /// <summary>
        /// Two values: with the template "{0} of {1}" and the values 3 and 10, NLog writes "3 of
        /// 10".
        /// </summary>
        public void Trace(string log, object val0, object val1) { _logger.Trace(log, val0, val1); }
        public void Debug(string log, object val0, object val1) { _logger.Debug(log, val0, val1); }
        public void Info(string log, object val0, object val1) { _logger.Info(log, val0, val1); }
        public void Warn(string log, object val0, object val1) { _logger.Warn(log, val0, val1); }
        public void Error(string log, object val0, object val1) { _logger.Error(log, val0, val1); }
        /// <summary>
        /// Three values; the arguments are passed positionally, so their order must match the
        /// placeholder indexes in the template.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2) { _logger.Trace(log, val0, val1, val2); }
        public void Debug(string log, object val0, object val1, object val2) { _logger.Debug(log, val0, val1, val2); }
        public void Info(string log, object val0, object val1, object val2) { _logger.Info(log, val0, val1, val2); }
        public void Warn(string log, object val0, object val1, object val2) { _logger.Warn(log, val0, val1, val2); }
        public void Error(string log, object val0, object val1, object val2) { _logger.Error(log, val0, val1, val2); }
        /// <summary>
        /// Four values, still with one explicit parameter per value rather than a params array, so
        /// each call site picks its overload by the number of values.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3) { _logger.Trace(log, val0, val1, val2, val3); }
        public void Debug(string log, object val0, object val1, object val2, object val3) { _logger.Debug(log, val0, val1, val2, val3); }
        public void Info(string log, object val0, object val1, object val2, object val3) { _logger.Info(log, val0, val1, val2, val3); }
        public void Warn(string log, object val0, object val1, object val2, object val3) { _logger.Warn(log, val0, val1, val2, val3); }
        public void Error(string log, object val0, object val1, object val2, object val3) { _logger.Error(log, val0, val1, val2, val3); }
        /// <summary>
        /// Five values; as in the other groups, each level's method here differs from its
        /// neighbours only in which NLog level method it calls.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4) { _logger.Trace(log, val0, val1, val2, val3, val4); }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4) { _logger.Debug(log, val0, val1, val2, val3, val4); }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4) { _logger.Info(log, val0, val1, val2, val3, val4); }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4) { _logger.Warn(log, val0, val1, val2, val3, val4); }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4) { _logger.Error(log, val0, val1, val2, val3, val4); }
        /// <summary>
        /// Six values here and seven in the next group, forwarded in the same order they are
        /// received.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5) { _logger.Trace(log, val0, val1, val2, val3, val4, val5); }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5) { _logger.Debug(log, val0, val1, val2, val3, val4, val5); }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5) { _logger.Info(log, val0, val1, val2, val3, val4, val5); }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5) { _logger.Warn(log, val0, val1, val2, val3, val4, val5); }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5) { _logger.Error(log, val0, val1, val2, val3, val4, val5); }
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) { _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6); }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) { _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6); }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) { _logger.Info(log, val0, val1, val2, val3, val4, val5, val6); }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) { _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6); }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) { _logger.Error(log, val0, val1, val2, val3, val4, val5, val6); }
        /// <summary>
        /// Eight values; this class offers no overload beyond nine values.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) { _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7); }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) { _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7); }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) { _logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7); }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) { _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7); }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) { _logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7); }
        /// <summary>
        /// Nine values, the largest count here; these signatures spell the template type as String,
        /// which is the same type as string.
        /// </summary>
        public void Trace(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) { _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7, val8); }
        public void Debug(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) { _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7, val8); }
        public void Info(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) { _logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7, val8); }
        public void Warn(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) { _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7, val8); }
        public void Error(String log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) { _logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7, val8); }
        /// <summary>
        /// Exception-only forms: the exception is forwarded with no message text.
        /// </summary>
        public void Trace(Exception e) { _logger.Trace(e); }
        public void Debug(Exception e) { _logger.Debug(e); }
        public void Info(Exception e) { _logger.Info(e); }
        public void Warn(Exception e) { _logger.Warn(e); }
        public void Error(Exception e) { _logger.Error(e); }
        /// <summary>
        /// Exception plus message: NLog receives the exception separately from the text, so its
        /// layout can render both.
        /// </summary>
        public void Trace(Exception e, String log) { _logger.Trace(e, log); }
        public void Debug(Exception e, String log) { _logger.Debug(e, log); }
        public void Info(Exception e, String log) { _logger.Info(e, log); }
        public void Warn(Exception e, String log) { _logger.Warn(e, log); }
        public void Error(Exception e, String log) { _logger.Error(e, log); }
        /// <summary>
        /// Exception with a message and one value; the exception always comes first, before the
        /// template.
        /// </summary>
        public void Trace(Exception e, String log, object val0) { _logger.Trace(e, log, val0); }
        public void Debug(Exception e, String log, object val0) { _logger.Debug(e, log, val0); }
        public void Info(Exception e, String log, object val0) { _logger.Info(e, log, val0); }
        public void Warn(Exception e, String log, object val0) { _logger.Warn(e, log, val0); }
        public void Error(Exception e, String log, object val0) { _logger.Error(e, log, val0); }
        /// <summary>
        /// Exception with two values; as in the message-only groups, the values fill placeholders
        /// in order.
        /// </summary>
        public void Trace(Exception e, String log, object val0, object val1) { _logger.Trace(e, log, val0, val1); }
        public void Debug(Exception e, String log, object val0, object val1) { _logger.Debug(e, log, val0, val1); }
        public void Info(Exception e, String log, object val0, object val1) { _logger.Info(e, log, val0, val1); }
        public void Warn(Exception e, String log, object val0, object val1) { _logger.Warn(e, log, val0, val1); }
        public void Error(Exception e, String log, object val0, object val1) { _logger.Error(e, log, val0, val1); }
        /// <summary>
        /// Exception with three values, the most this class accepts alongside an exception.
        /// </summary>
        public void Trace(Exception e, String log, object val0, object val1, object val2) { _logger.Trace(e, log, val0, val1, val2); }
        public void Debug(Exception e, String log, object val0, object val1, object val2) { _logger.Debug(e, log, val0, val1, val2); }
        public void Info(Exception e, String log, object val0, object val1, object val2) { _logger.Info(e, log, val0, val1, val2); }
        public void Warn(Exception e, String log, object val0, object val1, object val2) { _logger.Warn(e, log, val0, val1, val2); }
        public void Error(Exception e, String log, object val0, object val1, object val2) { _logger.Error(e, log, val0, val1, val2); }
    }
}
