/*
 * Creates a new AndroidLogger for each name requested.
 */
namespace game.logger
{
	public class AndroidLoggerManager : SimpleLogManager
	{
		public override Logger GetLogger(string name)
		{
			return new AndroidLogger(name);
		}

	}
}
