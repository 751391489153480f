/*
 * Loading page that, whenever it appears, waits three seconds on a separate thread and then starts
 * the splash-screen coroutine on the UI dispatcher. Its logo and sprite heights scale with the
 * program-wide scale factor.
 */
using System.Threading;
using Coroutine;
using Microsoft.Maui.Dispatching;
using NLog;

namespace bento.Views
{
	public partial class LoadingPage : BentoPage
	{
		private static Logger Logger = LogManager.GetLogger("LoadingPage");

		public LoadingPage() : base(ViewIds.Loading, "//loading")
		{
			InitializeComponent();
			// Binding to itself lets the XAML read LogoHeight and SpriteHeight.
			BindingContext = this;
		}

		public float LogoHeight => 42 * BentoProgram.Scale;
		public float SpriteHeight => 12 * BentoProgram.Scale;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Only catches failures in creating or starting the thread, not exceptions thrown
			// inside it.
			try
			{
				new Thread(() =>
				{
					Thread.Sleep(3000);
					// The worker thread hands off to the dispatcher so the coroutine starts on the
					// UI thread.
					Dispatcher.DispatchAsync(() => Start.StartCoroutine("Splash Timer", Controller.Instance.DisplaySplashScreen(false)));
				}).Start();
			}
			catch (System.Exception e)
			{
				Logger.Error(e);
			}
		}

	}
}
