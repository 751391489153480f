namespace game.logger
{
	/// <summary>
	/// Log levels, ordered by Ordinal; each level is a single instance, so they compare with ==.
	/// </summary>
	public class LogLevel
	{
		public static readonly LogLevel TRACE = new LogLevel(0, "TRACE");
		public static readonly LogLevel DEBUG = new LogLevel(1, "DEBUG");
		public static readonly LogLevel INFO = new LogLevel(2, "INFO");
		public static readonly LogLevel WARN = new LogLevel(3, "WARN");
		public static readonly LogLevel ERROR = new LogLevel(4, "ERROR");
		public static readonly LogLevel OFF = new LogLevel(5, "OFF");

		public int Ordinal { get; }

		public string Name { get; }

		private LogLevel(int ordinal, string name)
		{
			Ordinal = ordinal;
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
