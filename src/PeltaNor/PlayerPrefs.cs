/*
 * Offers Unity-style PlayerPrefs calls over MAUI Preferences.Default, so values persist across app
 * runs. Getters return the given default when a key is absent; for strings that default is null
 * unless one is passed.
 */
using Microsoft.Maui.Storage;

namespace PeltaNor
{
	public static class PlayerPrefs
	{
		public static bool HasKey(string key)
		{
			return Preferences.Default.ContainsKey(key);
		}

		public static string GetString(string name, string defaultValue = null)
		{
			return Preferences.Default.Get<string>(name, defaultValue);
		}

		public static void SetString(string name, string value)
		{
			Preferences.Default.Set(name, value);
		}

		public static int GetInt(string name, int defaultValue)
		{
			return Preferences.Default.Get(name, defaultValue);
		}

		public static void SetInt(string name, int value)
		{
			Preferences.Default.Set(name, value);
		}

		public static void DeleteKey(string name)
		{
			Preferences.Default.Remove(name);
		}
	}
}
