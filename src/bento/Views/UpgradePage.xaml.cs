using System;
using Plugin.InAppBilling;
using PeltaNor;
using PeltaNor.Analytics;
using NLog;
using Segment.Serialization;

namespace bento.Views;

public partial class UpgradePage
{
    private static Logger Logger = LogManager.GetLogger(nameof(UpgradePage));
    
    public UpgradePage() : base(ViewIds.Upgrade, "//upgrade")
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        #if ANDROID
        var upgradeView = (UpgradeViewLandscape)OrientationView.Content;
        #else
        var upgradeView = (UpgradeViewBase)OrientationView.Content;
        #endif
        
        upgradeView.UpgradeButton.IsVisible = false;
        upgradeView.UpgradeIndicator.IsVisible = true;
        
        Menu.IsEnabled = false;

        if (!IAPManager.Instance.IsPurchased)
        {
            Logger.Info("Upgrade page appearing : checking for purchase");
            await IAPManager.Instance.CheckForPurchase();
            Logger.Info("Upgrade page appearing : checked for purchase");
            Logger.Info($"Upgrade page appearing : Purchased : {IAPManager.Instance.IsPurchased}");
        }
        else
        {
            upgradeView.UpgradeButton.IsVisible = true;
            upgradeView.UpgradeButton.IsEnabled = false;
            upgradeView.UpgradeIndicator.IsVisible = false;
            Menu.IsEnabled = true;
        }

        if (!IAPManager.Instance.IsPurchased)
        {
            upgradeView.UpgradeButton.IsVisible = true;
            upgradeView.UpgradeIndicator.IsVisible = false;
            Menu.OnAppearing(this);
            Menu.IsEnabled = true;
        }
        else
        {
            Controller.Instance.SubscriptionPurchased(IAPManager.Instance.SubscriptionProduct);
        }
    }

    protected override async void OnAppearingFirst()
    {
        await PeltaNor.IAPManager.Instance.GetInAppProductsPricing();
        var price = IAPManager.Instance.LocalizedPrice;
        Logger.Info($"First appearing of upgrade page. Updating price to {price}");
        ((UpgradeViewModel)(this.Content).BindingContext).UpdatePriceText(price);
        base.OnAppearingFirst();

        SegmentAPI.Instance.Screen(Actions.GameUpsell, new JsonObject()
        {
            {
                SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.SubFlowType], "upgrade"
            }
        });
    }

    void CloseButtonOnClicked(object sender, EventArgs e)
    {
Controller.Instance.OnBackToLoginClicked();
    }
}
