/*
 * Declares Unity-named types as plain data holders. Screen holds size strings as text, and
 * UnityWebRequest extends HttpClient with result fields that callers fill in. DownloadHandler
 * carries the error and response text.
 */
using Microsoft.Maui.Devices;
using System.Net.Http;
using Logger = bento.Logger;
using LogManager = bento.LogManager;

namespace PeltaNor
{
	public class UnityEngine
	{
		public class Screen
		{
			public static string width;
			public static string height;
			public static string dpi;
		}
	}

	public class UnityWebRequest : HttpClient
	{
		public enum Result : int
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4,
		}

		public long responseCode;
		public Result result;
		public string error;
		public int timeout;
		public DownloadHandler downloadHandler = new DownloadHandler();

		private static Logger Logger = LogManager.GetLogger("UnityWebRequest");
	}

	public class DownloadHandler
	{
		public string error;
		public string text;
	}
}
