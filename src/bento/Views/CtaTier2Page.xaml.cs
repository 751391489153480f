using PeltaNor;
using PeltaNor.Analytics;
using PeltaNor.Models;
using NLog;
using Segment.Serialization;
using System;
using System.Diagnostics;

namespace bento.Views;

public partial class CtaTier2Page : BentoPage
{
    private static Logger Logger = LogManager.GetLogger("CtaTier2Page");

    public CtaTier2Page() : base(ViewIds.CTATier2, "//ctatier2")
    {
        InitializeComponent();
    }

    //every time this view is visited on screen, reflect the correct state to the user
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        Menu.IsEnabled = false;
        if (!IAPManager.Instance.IsPurchased)
        {
            Logger.Info($"CtaTier2Page page appearing : checking for purchase");
            //are we already purchased?
            await IAPManager.Instance.CheckForPurchase();

            Logger.Info($"CtaTier2Page page appearing : checked for purchase");
            Logger.Info($"CtaTier2Page page appearing : Purchased : {IAPManager.Instance.IsPurchased}");
        }
        Menu.IsEnabled = true;
        Menu.OnAppearing(this);
    }

    public void Populate(EventIds eventId, long responseCode, UpgradeModel model)
    {
        var currentPlatform = SourceIds.unknown;
#if IOS
            currentPlatform = SourceIds.appStore;
#endif
#if ANDROID
            currentPlatform = SourceIds.googlePlay;
#endif

        Logger.Debug($"Current platform: {currentPlatform}");
        Logger.Debug($"Subscription tier:{model.subscriptionTier}");

        var baseView = (CtaTier2ViewBase)OrientationView.Content;

        if (model.sourceId == currentPlatform || model.subscriptionTier == SubscriptionTier.free) //user is on same platform they created their account on
        {
            baseView.ToggleUpgradeButtons(true);
            baseView.ToggleBodyText(true);
            SegmentAPI.Instance.Screen(Actions.GameUpsell, new JsonObject {
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.SubFlowType]] = "upgrade"
            });

        }
        else
        {
            baseView.ToggleUpgradeButtons(false);
            baseView.ToggleBodyText(false);
            SegmentAPI.Instance.Screen(Actions.GameUpsellRestriction, new JsonObject {
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.SubscriptionProvider]] = Enum.GetName(typeof(SourceIds), model.sourceId)
            });
        }
    }

    void CloseButtonOnClicked(object sender, EventArgs e)
    {
        Controller.Instance.OnBackToLoginClicked();
    }
}
