/*
 * Declares the logging contract that ILogManager.GetLogger returns. It has five levels, Trace,
 * Debug, Info, Warn and Error, each with the same 15 overloads, 75 methods in all. A message can
 * take zero to nine positional values, and an exception can be logged alone, with a message, or
 * with a message and up to three values. Because every level offers identical shapes, a call moves
 * to another level by changing only the method name.
 */
using System;

namespace game.logger
{
    /// <summary>
    /// Adding or changing a signature for one level breaks that symmetry unless the same change is
    /// made under all five names.
    /// </summary>
    public interface Logger
    {
        /// <summary>
        /// A bare null argument, as in Trace(null), matches both this overload and
        /// Trace(Exception), so the compiler rejects it as ambiguous; cast it to string or
        /// Exception to pick one.
        /// </summary>
        public void Trace(string log);

        public void Debug(string log);

        public void Info(string log);

        public void Warn(string log);

        public void Error(string log);

        /// <summary>
        /// Values follow the message in order, val0 first. An exception placed after the message,
        /// as in Warn("save failed", ex), binds here as an ordinary value, not to Warn(Exception,
        /// string); put it first to reach the exception overloads.
        /// </summary>
        public void Trace(string log, object val0);

        public void Debug(string log, object val0);

        public void Info(string log, object val0);

        public void Warn(string log, object val0);

        public void Error(string log, object val0);

        /// <summary>
        /// Every val parameter is typed object, so ints, floats and other value types are boxed at
        /// the call site before the logger runs, whatever level is active.
        /// </summary>
        public void Trace(string log, object val0, object val1);

        public void Debug(string log, object val0, object val1);

        public void Info(string log, object val0, object val1);

        public void Warn(string log, object val0, object val1);

        public void Error(string log, object val0, object val1);

        public void Trace(string log, object val0, object val1, object val2);

        public void Debug(string log, object val0, object val1, object val2);

        public void Info(string log, object val0, object val1, object val2);

        public void Warn(string log, object val0, object val1, object val2);

        public void Error(string log, object val0, object val1, object val2);

        public void Trace(string log, object val0, object val1, object val2, object val3);

        public void Debug(string log, object val0, object val1, object val2, object val3);

        public void Info(string log, object val0, object val1, object val2, object val3);

        public void Warn(string log, object val0, object val1, object val2, object val3);

        public void Error(string log, object val0, object val1, object val2, object val3);

        public void Trace(string log, object val0, object val1, object val2, object val3, object val4);

        public void Debug(string log, object val0, object val1, object val2, object val3, object val4);

        public void Info(string log, object val0, object val1, object val2, object val3, object val4);

        public void Warn(string log, object val0, object val1, object val2, object val3, object val4);

        public void Error(string log, object val0, object val1, object val2, object val3, object val4);

        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5);

        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5);

        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5);

        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5);

        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5);

        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6);

        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6);

        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6);

        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6);

        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6);

        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7);

        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7);

        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7);

        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7);

        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7);

        /// <summary>
        /// Nine values is the ceiling, and there is no params overload: a tenth argument does not
        /// compile, and an object array passed in one slot counts only as that single value.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8);

        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8);

        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8);

        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8);

        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8);

        /// <summary>
        /// The exception-first overloads start here. Error(ex) and Error(ex, "load failed") resolve
        /// to this group because only it accepts an Exception as the first argument.
        /// </summary>
        public void Trace(Exception e);

        public void Debug(Exception e);

        public void Info(Exception e);

        public void Warn(Exception e);

        public void Error(Exception e);

        /// <summary>
        /// Info(ex, null) still compiles and lands here, because the leading exception already
        /// rules out every message-first overload.
        /// </summary>
        public void Trace(Exception e, string log);

        public void Debug(Exception e, string log);

        public void Info(Exception e, string log);

        public void Warn(Exception e, string log);

        public void Error(Exception e, string log);

        public void Trace(Exception e, string log, object val0);

        public void Debug(Exception e, string log, object val0);

        public void Info(Exception e, string log, object val0);

        public void Warn(Exception e, string log, object val0);

        public void Error(Exception e, string log, object val0);

        public void Trace(Exception e, string log, object val0, object val1);

        public void Debug(Exception e, string log, object val0, object val1);

        public void Info(Exception e, string log, object val0, object val1);

        public void Warn(Exception e, string log, object val0, object val1);

        public void Error(Exception e, string log, object val0, object val1);

        /// <summary>
        /// Three values is the ceiling once an exception is given; Error(ex, msg, a, b, c, d)
        /// matches no overload and does not compile.
        /// </summary>
        public void Trace(Exception e, string log, object val0, object val1, object val2);

        public void Debug(Exception e, string log, object val0, object val1, object val2);

        public void Info(Exception e, string log, object val0, object val1, object val2);

        public void Warn(Exception e, string log, object val0, object val1, object val2);

        public void Error(Exception e, string log, object val0, object val1, object val2);
    }
}
