/*
 * Drops messages below the level set on SimpleLogManager, formats the rest with their values and
 * writes them to the Android log at the matching priority, attaching the exception when one is
 * given.
 */
using System;

namespace game.logger
{
	public class AndroidLogger : SimpleLogger
	{
		/// <summary>
		/// Each tag gets the "YPLOG " prefix ahead of the given name.
		/// </summary>
		internal AndroidLogger(string name) : base("YPLOG " + name)
		{
		}

		protected override void Log(System.Exception e, LogLevel logLevel, string log = null, object[]? vals = null) 
		{
			try
			{
				// A message is skipped when its level ordinal is lower than the configured
				// level's.
				if (SimpleLogManager.LogLevel.Ordinal > logLevel.Ordinal)
				{
					return;
				}

				// Without a message string nothing is written, even when an exception is passed.
				if (log != null)
				{
					string allLog;
					try {
						if (vals != null)
						{
							allLog = string.Format(log, vals);
						}
						else
						{
							allLog = log;
						}
					}
					catch {
						//most likely string format is having more placeholders than vals
						allLog = string.Join(" ", log, string.Join(" ", vals));
					}
					
					// A level other than these five writes nothing.
					if (logLevel == LogLevel.TRACE)
					{
						if (e != null)
							Android.Util.Log.Verbose(Name, Java.Lang.Throwable.FromException(e), allLog);
						else
							Android.Util.Log.Verbose(Name, allLog);
					}
					else if (logLevel == LogLevel.DEBUG)
					{
						if (e != null)
							Android.Util.Log.Debug(Name, Java.Lang.Throwable.FromException(e), allLog);
						else
							Android.Util.Log.Debug(Name, allLog);
					}
					else if (logLevel == LogLevel.INFO)
					{
						if (e != null)
							Android.Util.Log.Info(Name, Java.Lang.Throwable.FromException(e), allLog);
						else
							Android.Util.Log.Info(Name, allLog);
					}
					else if (logLevel == LogLevel.WARN)
					{
						if (e != null)
							Android.Util.Log.Warn(Name, Java.Lang.Throwable.FromException(e), allLog);
						else
							Android.Util.Log.Warn(Name, allLog);
					}
					else if (logLevel == LogLevel.ERROR)
					{
						if (e != null)
							Android.Util.Log.Error(Name, Java.Lang.Throwable.FromException(e), allLog);
						else
							Android.Util.Log.Error(Name, allLog);
					}
					
				}
			}
			catch(System.Exception e2) {
				// A failure while logging goes to the console instead of reaching the caller.
				Console.WriteLine("Error while logging");
				Console.WriteLine(e2);
			}
			finally
			{
				if (vals != null)
				{
					// Runs on every call, written or not, so a caller's array comes back emptied.
					Array.Clear(vals);
				}
			}
		}
	}

}
