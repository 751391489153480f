/*
 * A toolbar button that offers logout and, when enabled, subscription management and account
 * deletion. The host page passes itself to OnAppearing, which saves it and enables the
 * subscription option if a subscription product exists. If no extra option is enabled, the button
 * shows the logout text and a click logs out at once. Otherwise a click opens an action sheet, and
 * the picked label chooses the static action to run. ToggleManageSubscriptions stores the product
 * id in a static field, which ManageSubscription later reads to build the store link.
 */
using bento.Models;
using PeltaNor;
using Microsoft.Maui.Controls;
using NLog;

namespace bento.Views
{
    /// <summary>
    /// Toolbar menu offering logout, subscription management and account deletion
    /// </summary>
    public class CogMenu : ToolbarItem
    {
        private static Logger Logger = LogManager.GetLogger("CogMenu");

        /* Flags to control whether option shows up or not */
        private bool _hasManageSubscriptionsOption;
        private bool _hasDeleteOption;
        private bool _hasOnlyLogout;

        // App store link for subscription url
        private const string IOSSUBSCRIPTIONSURL = "itms-apps://apps.apple.com/account/subscriptions";

        // page that hosts this menu
        private BentoPage _parentPage;

        private const float SUBSCRIPTIONOFFYCHANGE = 50f;

        // Option to navigate to subscription management links
        private const string GOOGLESUBSCRIPTIONSURL = "https://play.google.com/store/account/subscriptions?sku={0}&package={1}";

        // deletion url
        private const string ACCOUNTDELETIONURL = "https://privacyportal.onetrust.com/webform/YOUR_WEBFORM_ID/YOUR_FORM_ID";

        private static string productID = "";

        /* Constructor */
        public CogMenu()
        {
            _hasManageSubscriptionsOption = false;
            _hasDeleteOption = false;
            Clicked += OnClicked;
        }

        /// <summary>
        /// Call this before any click, because ShowMenu shows its action sheet on the stored
        /// _parentPage.
        /// </summary>
        public void OnAppearing(BentoPage parentPage)
        {
            _parentPage = parentPage;

            if (PeltaNor.IAPManager.Instance.SubscriptionProduct != null)
            {
                ToggleManageSubscriptions(PeltaNor.IAPManager.Instance.SubscriptionProduct);
            }

            Logger.Debug("CogMenu result : _hasManageSubscriptionsOption={0}", _hasManageSubscriptionsOption);
            // Example: with no subscription product and the delete flag false, both flags are
            // false, so _hasOnlyLogout is true, the icon is cleared and the item reads as logout.
            _hasOnlyLogout = !_hasDeleteOption && !_hasManageSubscriptionsOption;
            if (_hasOnlyLogout)
            {
                IconImageSource = null;
                Text = bento.Resources.Strings.AppResources.menu_logout;
            }
        }

        /// <summary>
        /// The logout-only case skips the action sheet, so one tap logs out.
        /// </summary>
        void OnClicked(object sender, System.EventArgs e)
        {
            if (_hasOnlyLogout)
            {
                LogOut();
                return;
            }

            ShowMenu();
        }

        async void ShowMenu()
        {
            string logout = bento.Resources.Strings.AppResources.menu_logout;
            string manage = bento.Resources.Strings.AppResources.menu_manage;
            string delete = bento.Resources.Strings.AppResources.menu_delete;
            // Logout is always the first entry, and the two optional entries follow in a fixed
            // order. This gives at most three, matching the capacity.
            var fields = new System.Collections.Generic.List<string>(3);
            fields.Add(logout);

            if (_hasManageSubscriptionsOption)
            {
                fields.Add(manage);
            }

            if (_hasDeleteOption)
            {
                fields.Add(delete);
            }

            // The first argument is an empty title and the destruction button is null. The result
            // is the text of the tapped button, so it is matched against the localized labels
            // below.
            var action = await _parentPage.DisplayActionSheet("",
                 bento.Resources.Strings.AppResources.common_cancel, null, fields.ToArray());

            Logger.Debug("Action: " + action);
            // Matching is by label text, so a cancel result matches no branch and nothing happens.
            if (logout == action)
            {
                LogOut();
            }
            else if (manage == action)
            {
                ManageSubscription();
            }
            else if (delete == action)
            {
                DeleteAccount();
            }
        }

        /// <summary>
        /// show manage subscription 
        /// </summary>
        /// <param name="subscriptionProduct">the product</param>
        public void ToggleManageSubscriptions(UnityEngine.Purchasing.Product subscriptionProduct)
        {
            Logger.Debug("CogMenu ToggleManageSubscriptions Invoked " + PeltaNor.Application.Identifier);
            // productID is static, so the last product passed to any CogMenu is the one
            // ManageSubscription uses.
            _hasManageSubscriptionsOption = true;
            Controller.Instance.SourceId = SourceIds.googlePlay;
            productID = subscriptionProduct.definition.storeSpecificId;
            _hasOnlyLogout = !_hasDeleteOption && !_hasManageSubscriptionsOption;
            if (_hasOnlyLogout)
            {
                IconImageSource = null;
                Text = bento.Resources.Strings.AppResources.menu_logout;
            }
        }

        public static void ManageSubscription()
        {
            Logger.Debug("Manage Subscription clicked " + PeltaNor.Application.Identifier);
            // {0} takes the store-specific product id and {1} takes the application identifier.
            // productID keeps its initial value until ToggleManageSubscriptions has run.
            Logger.Debug(string.Format(GOOGLESUBSCRIPTIONSURL, productID, PeltaNor.Application.Identifier));
            PeltaNor.Application.OpenURL(string.Format(GOOGLESUBSCRIPTIONSURL, productID, PeltaNor.Application.Identifier));
        }

        public static void LogOut()
        {
            // The controller is told first; then stored preferences are cleared. The
            // SkipIAPReceipt flag is written after ClearPlayerPrefs, so that call cannot undo it.
            Controller.Instance.OnLogoutClicked();
            Logger.Debug("Logging Out");
            CRArcadeAPI.ClearPlayerPrefs();
            PlayerPrefs.SetInt("SkipIAPReceipt", 1);
        }

        public static void DeleteAccount()
        {
            Logger.Debug("Delete Account");
            // The fixed deletion URL opens with no confirmation step on this path.
            PeltaNor.Application.OpenURL(ACCOUNTDELETIONURL);
        }
    }
}
