using System;
using System.Globalization;
using game.common;

namespace game.manager
{
	/// <summary>
	/// Native services of the phone: the system language and the local time.
	/// </summary>
	public class AndroidNativeManager : INativeManager
	{
		public bool Init(CommonGame game)
		{
			return true;
		}

		public void Update(int elapsedMilliseconds)
		{
		}

		/// <summary>
		/// The system's language code, or "en" when the system gives none.
		/// </summary>
		public string GetLanguage()
		{
			var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture) ? "en" : language;
		}

		public DateTime GetTime()
		{
			return DateTime.Now;
		}

		public void Exit()
		{
		}
	}
}
