/*
 * Android logging backend: AndroidLoggerManager hands out AndroidLogger instances, and each call
 * is checked against the global SimpleLogManager level, formatted, then written to the Android
 * system log at the matching priority. Failures inside logging are caught and printed to the
 * console rather than passed back to the caller.
 */
using System;
using System.Diagnostics;
using AndroidLog = Android.Util.Log;
using Exception = System.Exception;
using Throwable = Java.Lang.Throwable;
using Thread = System.Threading.Thread;

namespace bento
{
    public class AndroidLoggerManager : SimpleLogManager
    {
        public override Logger GetLogger(string name)
        {
            return new AndroidLogger(name);
        }
    }

    public class AndroidLogger : SimpleLogger
    {
        /// <summary>
        /// Every tag gets the "YPLOG " prefix, so a logger named App writes under the tag "YPLOG
        /// App".
        /// </summary>
        internal AndroidLogger(string name) : base("YPLOG " + name)
        {
        }

        protected override void Log(Exception e, LogLevel logLevel, string log = null, object[] vals = null)
        {
            try
            {
                // Levels whose ordinal is below the configured level's ordinal are dropped before
                // any formatting is done.
                if (SimpleLogManager.LogLevel.Ordinal > logLevel.Ordinal)
                    return;

                // With a null message nothing is written, even when an exception is passed.
                if (log != null)
                {
                    string logToShow;
                    // If string.Format throws, for instance on a placeholder with no matching
                    // value, the template and the vals array object are joined with a space
                    // instead.
                    try
                    {
                        if (vals != null)
                            logToShow = string.Format(log, vals);
                        else
                            logToShow = log;
                    }
                    catch { logToShow = string.Join(" ", new object[] { log, vals }); }

                    // A level outside these five writes nothing; an exception is passed to Android
                    // as a Java Throwable so that its stack trace is logged with the message.
                    if (logLevel == LogLevel.TRACE)
                    {
                        if (e != null)
                            AndroidLog.Verbose(Name, Throwable.FromException(e), logToShow);
                        else
                            AndroidLog.Verbose(Name, logToShow);
                    }
                    else if (logLevel == LogLevel.DEBUG)
                    {
                        if (e != null)
                            AndroidLog.Debug(Name, Throwable.FromException(e), logToShow);
                        else
                            AndroidLog.Debug(Name, logToShow);
                    }
                    else if (logLevel == LogLevel.INFO)
                    {
                        if (e != null)
                            AndroidLog.Info(Name, Throwable.FromException(e), logToShow);
                        else
                            AndroidLog.Info(Name, logToShow);
                    }
                    else if (logLevel == LogLevel.WARN)
                    {
                        if (e != null)
                            AndroidLog.Warn(Name, Throwable.FromException(e), logToShow);
                        else
                            AndroidLog.Warn(Name, logToShow);
                    }
                    else if (logLevel == LogLevel.ERROR)
                    {
                        if (e != null)
                            AndroidLog.Error(Name, Throwable.FromException(e), logToShow);
                        else
                            AndroidLog.Error(Name, logToShow);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while logging");
                Console.WriteLine(ex);
            }
            finally
            {
                // The caller's vals array is cleared after every call, including filtered ones, so
                // callers must not rely on its contents afterwards.
                if (vals != null)
                    Array.Clear(vals, 0, vals.Length);
            }
        }
    }
}
