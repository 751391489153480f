/*
 * Static device fields with no initializer, so each stays null until assigned.
 */
using Microsoft.Maui.Devices;

namespace PeltaNor
{
	public class SystemInfo
	{
		public static string deviceUniqueIdentifier;
		public static string deviceModel;
		public static string deviceName;
		public static string operatingSystem;
	}
}
