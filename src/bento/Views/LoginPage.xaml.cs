/*
 * Login page that, on its first appearance, awaits in-app product pricing, logs the localized
 * price and passes it to its LoginViewModel.
 */
using PeltaNor;
using NLog;

namespace bento.Views
{
	public partial class LoginPage : BentoPage
	{
		private static Logger Logger = LogManager.GetLogger("LoginPage");

		public LoginPage() : base(ViewIds.Login, "//login")
		{
			InitializeComponent();
		}

		protected override async void OnAppearingFirst()
		{
			await IAPManager.Instance.GetInAppProductsPricing();
			var price = IAPManager.Instance.LocalizedPrice;
			Logger.Info("First appearing of upgrade page. Updating price to {0}", price);
			((LoginViewModel)Content.BindingContext).UpdatePriceText(price);

			// The base first-appearance handling runs only after the price has been fetched and
			// applied.
			base.OnAppearingFirst();
        }
    }
}
