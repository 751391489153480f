/*
 * Shared upgrade view logic. A click shows the controller's busy signal, disables the derived
 * view's button and can ask Controller.Instance to start the upgrade. A ProductPurchaseFail event
 * from IAPManager hides the busy signal and re-enables the button.
 */
using System;
using bento.Resources.Strings;
using PeltaNor;
using Microsoft.Maui.Controls;
using UnityEngine.Purchasing;

namespace bento.Views
{
    public abstract class UpgradeViewBase : ContentView
    {
        private static Logger Logger = LogManager.GetLogger("UpgradeViewBase");
        public abstract Button UpgradeButton { get; }
        public abstract ActivityIndicator UpgradeIndicator { get; }


        public UpgradeViewBase()
        {
            // Each instance stays subscribed until OnDestroy runs, so it keeps receiving purchase
            // failures until then.
            IAPManager.Instance.ProductPurchaseFail += SubscriptionPurchaseFailed;
        }

        protected void OnDestroy()
        {
            IAPManager.Instance.ProductPurchaseFail -= SubscriptionPurchaseFailed;
        }

        public void OnUpgradeClicked(object sender, EventArgs e)
        {
            OnUpgradeClicked();
        }

        /// <summary>
        /// Passing false updates the busy signal and the button without calling the controller. The
        /// EventArgs overload always passes true.
        /// </summary>
        public void OnUpgradeClicked(bool invokeController = true)
        {
            Controller.Instance.DisplayBusySignal();
            UpdateButtonEnabled(false);

            if (invokeController) {
                Controller.Instance.OnUpgradeClicked();
            }
        }

        /// <summary>
        /// Undoes the busy state and button change from OnUpgradeClicked.
        /// </summary>
        public void SubscriptionPurchaseFailed(Product product, string errorMessage)
        {
            Logger.Error("Purchase Failed: " + errorMessage);
            Controller.Instance.HideBusySignal();
            UpdateButtonEnabled(true);
        }

        private void UpdateButtonEnabled(bool enabled)
        {
            UpgradeButton.IsEnabled = enabled;
        }
    }
}
