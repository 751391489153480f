/*
 * Abstract base that implements the whole Logger surface by funnelling every overload into one
 * protected Log method. Log receives the exception or null, the level, the text, and the values.
 * Subclasses implement only Log and decide there what to filter, how to format and where to write.
 * Exception overloads take up to three values and text-only overloads up to nine.
 */
using System;

namespace game.logger
{
	/// <summary>
	/// Logger that routes every call to one Log method, with the values in a new array each time.
	/// </summary>
	public abstract class SimpleLogger : Logger
	{
		/// <summary>
		/// Set once by the constructor and handed to subclasses as the label for their entries.
		/// </summary>
		protected string Name { get; }

		protected SimpleLogger(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Every call ends here. e is null for text calls and log is null for exception-only calls.
		/// vals is null when no values were given, and is never an empty array.
		/// </summary>
		protected abstract void Log(Exception e, LogLevel logLevel, string log = null, object[] vals = null);

		/// <summary>
		/// Exception-only overload: Log gets no text and no values.
		/// </summary>
		public void Trace(Exception e) => Log(e, LogLevel.TRACE);
		/// <summary>
		/// Text with an exception but no values, so vals stays null and a subclass can skip
		/// formatting.
		/// </summary>
		public void Trace(Exception e, string log) => Log(e, LogLevel.TRACE, log);
		/// <summary>
		/// The array is allocated before Log can check the level, so a call that ends up filtered
		/// still allocates.
		/// </summary>
		public void Trace(Exception e, string log, object val0) => Log(e, LogLevel.TRACE, log, new object[] { val0 });
		public void Trace(Exception e, string log, object val0, object val1) => Log(e, LogLevel.TRACE, log, new object[] { val0, val1 });
		public void Trace(Exception e, string log, object val0, object val1, object val2) => Log(e, LogLevel.TRACE, log, new object[] { val0, val1, val2 });
		/// <summary>
		/// Plain text: Log gets null for both the exception and the values.
		/// </summary>
		public void Trace(string log) => Log(null, LogLevel.TRACE, log);
		public void Trace(string log, object val0) => Log(null, LogLevel.TRACE, log, new object[] { val0 });
		public void Trace(string log, object val0, object val1) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1 });
		/// <summary>
		/// Values keep their argument order, so val0 fills {0}, val1 fills {1} and val2 fills {2}
		/// when a subclass formats with string.Format.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2 });
		public void Trace(string log, object val0, object val1, object val2, object val3) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3 });
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3, val4 });
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3, val4, val5 });
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3, val4, val5, val6 });
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7 });
		/// <summary>
		/// Largest Trace overload: nine values, filling {0} to {8}.
		/// </summary>
		public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) => Log(null, LogLevel.TRACE, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7, val8 });

		/// <summary>
		/// The Debug overloads mirror the Trace ones, differing only in the level passed to Log.
		/// </summary>
		public void Debug(Exception e) => Log(e, LogLevel.DEBUG);
		public void Debug(Exception e, string log) => Log(e, LogLevel.DEBUG, log);
		/// <summary>
		/// Debug(ex, "Read {0}", path) reaches Log as (ex, DEBUG, "Read {0}", [path]).
		/// </summary>
		public void Debug(Exception e, string log, object val0) => Log(e, LogLevel.DEBUG, log, new object[] { val0 });
		public void Debug(Exception e, string log, object val0, object val1) => Log(e, LogLevel.DEBUG, log, new object[] { val0, val1 });
		public void Debug(Exception e, string log, object val0, object val1, object val2) => Log(e, LogLevel.DEBUG, log, new object[] { val0, val1, val2 });
		/// <summary>
		/// Text without values, so Log sees vals as null.
		/// </summary>
		public void Debug(string log) => Log(null, LogLevel.DEBUG, log);
		public void Debug(string log, object val0) => Log(null, LogLevel.DEBUG, log, new object[] { val0 });
		public void Debug(string log, object val0, object val1) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1 });
		public void Debug(string log, object val0, object val1, object val2) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2 });
		public void Debug(string log, object val0, object val1, object val2, object val3) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3 });
		public void Debug(string log, object val0, object val1, object val2, object val3, object val4) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3, val4 });
		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3, val4, val5 });
		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3, val4, val5, val6 });
		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7 });
		/// <summary>
		/// Nine values, {0} to {8}, each in its own array slot.
		/// </summary>
		public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) => Log(null, LogLevel.DEBUG, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7, val8 });

		/// <summary>
		/// The Info overloads follow the same pattern with INFO as the level.
		/// </summary>
		public void Info(Exception e) => Log(e, LogLevel.INFO);
		public void Info(Exception e, string log) => Log(e, LogLevel.INFO, log);
		/// <summary>
		/// One value alongside an exception; the exception stays separate from the values array.
		/// </summary>
		public void Info(Exception e, string log, object val0) => Log(e, LogLevel.INFO, log, new object[] { val0 });
		public void Info(Exception e, string log, object val0, object val1) => Log(e, LogLevel.INFO, log, new object[] { val0, val1 });
		public void Info(Exception e, string log, object val0, object val1, object val2) => Log(e, LogLevel.INFO, log, new object[] { val0, val1, val2 });
		public void Info(string log) => Log(null, LogLevel.INFO, log);
		/// <summary>
		/// Info("Loaded {0}", 3) reaches Log as (null, INFO, "Loaded {0}", [3]).
		/// </summary>
		public void Info(string log, object val0) => Log(null, LogLevel.INFO, log, new object[] { val0 });
		public void Info(string log, object val0, object val1) => Log(null, LogLevel.INFO, log, new object[] { val0, val1 });
		public void Info(string log, object val0, object val1, object val2) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2 });
		/// <summary>
		/// Four values go into a four-slot array, in argument order.
		/// </summary>
		public void Info(string log, object val0, object val1, object val2, object val3) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3 });
		public void Info(string log, object val0, object val1, object val2, object val3, object val4) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3, val4 });
		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3, val4, val5 });
		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3, val4, val5, val6 });
		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7 });
		/// <summary>
		/// Nine values, the most any Info overload takes.
		/// </summary>
		public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) => Log(null, LogLevel.INFO, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7, val8 });

		/// <summary>
		/// The Warn overloads follow the same pattern with WARN as the level.
		/// </summary>
		public void Warn(Exception e) => Log(e, LogLevel.WARN);
		/// <summary>
		/// Exception plus text with no values; the text is passed unformatted.
		/// </summary>
		public void Warn(Exception e, string log) => Log(e, LogLevel.WARN, log);
		public void Warn(Exception e, string log, object val0) => Log(e, LogLevel.WARN, log, new object[] { val0 });
		public void Warn(Exception e, string log, object val0, object val1) => Log(e, LogLevel.WARN, log, new object[] { val0, val1 });
		public void Warn(Exception e, string log, object val0, object val1, object val2) => Log(e, LogLevel.WARN, log, new object[] { val0, val1, val2 });
		public void Warn(string log) => Log(null, LogLevel.WARN, log);
		/// <summary>
		/// Warn("Macro {0} not found", id) reaches Log as (null, WARN, "Macro {0} not found",
		/// [id]).
		/// </summary>
		public void Warn(string log, object val0) => Log(null, LogLevel.WARN, log, new object[] { val0 });
		public void Warn(string log, object val0, object val1) => Log(null, LogLevel.WARN, log, new object[] { val0, val1 });
		public void Warn(string log, object val0, object val1, object val2) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2 });
		public void Warn(string log, object val0, object val1, object val2, object val3) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3 });
		/// <summary>
		/// Five values in a five-slot array, {0} to {4}.
		/// </summary>
		public void Warn(string log, object val0, object val1, object val2, object val3, object val4) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3, val4 });
		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3, val4, val5 });
		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3, val4, val5, val6 });
		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7 });
		/// <summary>
		/// Nine values, the most any Warn overload takes.
		/// </summary>
		public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) => Log(null, LogLevel.WARN, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7, val8 });

		/// <summary>
		/// The Error overloads follow the same pattern with ERROR as the level.
		/// </summary>
		public void Error(Exception e) => Log(e, LogLevel.ERROR);
		public void Error(Exception e, string log) => Log(e, LogLevel.ERROR, log);
		/// <summary>
		/// An exception with one value: Log gets both the exception and a one-slot array.
		/// </summary>
		public void Error(Exception e, string log, object val0) => Log(e, LogLevel.ERROR, log, new object[] { val0 });
		public void Error(Exception e, string log, object val0, object val1) => Log(e, LogLevel.ERROR, log, new object[] { val0, val1 });
		/// <summary>
		/// Three values is the most an exception overload takes.
		/// </summary>
		public void Error(Exception e, string log, object val0, object val1, object val2) => Log(e, LogLevel.ERROR, log, new object[] { val0, val1, val2 });
		/// <summary>
		/// Text only, so both the exception and the values are null in Log.
		/// </summary>
		public void Error(string log) => Log(null, LogLevel.ERROR, log);
		public void Error(string log, object val0) => Log(null, LogLevel.ERROR, log, new object[] { val0 });
		public void Error(string log, object val0, object val1) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1 });
		/// <summary>
		/// Three values in argument order, filling {0} to {2}.
		/// </summary>
		public void Error(string log, object val0, object val1, object val2) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2 });
		public void Error(string log, object val0, object val1, object val2, object val3) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3 });
		public void Error(string log, object val0, object val1, object val2, object val3, object val4) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3, val4 });
		/// <summary>
		/// Six values in a six-slot array.
		/// </summary>
		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3, val4, val5 });
		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3, val4, val5, val6 });
		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7 });
		/// <summary>
		/// Nine values, the most any Error overload takes; like every other overload it only builds
		/// the array and hands over to Log.
		/// </summary>
		public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8) => Log(null, LogLevel.ERROR, log, new object[] { val0, val1, val2, val3, val4, val5, val6, val7, val8 });
	}
}
