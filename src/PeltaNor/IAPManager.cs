/*
 * Buys and checks a store subscription through Plugin.InAppBilling, shared through one lazy
 * instance. BuyProductID connects, purchases, acknowledges a new purchase and hands it to
 * ProcessPurchase. When AccessToken is set, ProcessPurchase links the purchase to the user through
 * QuameVexAPI. Linked or not, a new purchase ends in FinishPurchase, which calls CheckForPurchase
 * to re-read the store; only CheckForPurchase sets a product and raises ProductPurchased. Failures
 * go through OnPurchaseFailed, which clears IsPurchasing and raises ProductPurchaseFail. Each
 * store operation connects and then disconnects in its own finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Segment.Serialization;
using bento;
using Logger = bento.Logger;
using LogManager = bento.LogManager;
using System.Threading.Tasks;
using UnityEngine.Purchasing;
using Plugin.InAppBilling;

namespace PeltaNor;

public class IAPManager
{
    public static IAPManager Instance { get { return Lazy.Value; } }
    /// <summary>
    /// Raised from CheckForPurchase with the product built from a valid store purchase.
    /// </summary>
    public Action<Product> ProductPurchased;

    /// <summary>
    /// Raised by OnPurchaseFailed with a null product and the failure text.
    /// </summary>
    public Action<Product, string> ProductPurchaseFail;

    /// <summary>
    /// Shown until GetInAppProductsPricing succeeds and replaces it with the store's localized
    /// price.
    /// </summary>
    private string _localizedPrice = "$9.99"; 

    public string LocalizedPrice { get { return _localizedPrice; } }

    /// <summary>
    /// When this is null or empty, ProcessPurchase skips linking the purchase to the user and goes
    /// straight to re-checking the store.
    /// </summary>
    public string AccessToken;

    public bool IsPurchased
    {
        get { return _purchased; }
        set
        {
            Logger.Info("Setting IsPurchased Flag to {0}", value);
            _purchased = value;
        }
    }
    private bool _localizedPriceFetched;
    private bool _purchased;
    private bool _purchasing;

    public bool IsPurchasing
    {
        get { return _purchasing; }
        set
        {
            Logger.Info("Setting IsPurchasing Flag to {0}", value);
            _purchasing = value;
        }
    }

    Product _subscriptionProduct;
    public Product SubscriptionProduct
    {
        get
        {
            return _subscriptionProduct;
        }

        set
        {
            Logger.Info("Setting Subscription Product to {0}", value);
            _subscriptionProduct = value;
        }
    }

    public const string SKIPIAPRECEIPTKEY = "SkipIAPReceipt";
    private static Logger Logger = LogManager.GetLogger("IAPManager");

    private static readonly Lazy<IAPManager> Lazy = new Lazy<IAPManager>(() => new IAPManager());

    /// <summary>
    /// Clears local state only; nothing is changed in the store.
    /// </summary>
    public void Reset()
    {
        Logger.Debug("Resetting purchases");
        IsPurchasing = false;
        IsPurchased = false;
        SubscriptionProduct = null;
    }

    /// <summary>
    /// The caller regains control at the first await and learns the outcome only through
    /// ProductPurchased or ProductPurchaseFail. Only subscriptionId is sent to the store; productId
    /// is only logged.
    /// </summary>
    public async void BuyProductID(string subscriptionId, string productId)
    {
        Logger.Debug("Billing : Requested purchasing of {0} / {1}", subscriptionId, productId);

        var billing = CrossInAppBilling.Current;
        try
        {
            var connected = await billing.ConnectAsync();

            if (!connected)
            {
                Logger.Error("Billing :  Offline detected - no purchasing");
            }

            Logger.Debug("Billing : connected");

            // Set before the purchase request. Every path below clears it again, through
            // ProcessPurchase, OnPurchaseFailed or the AlreadyOwned branch.
            IsPurchasing = true;
            // try to purchase item
            var purchase = await billing.PurchaseAsync(subscriptionId, ItemType.Subscription);
            if (purchase == null)
            {
                Logger.Debug("Billing : purchase is null");
                OnPurchaseFailed("Purchase is null");
            }
            else if (purchase.State == PurchaseState.Purchased)
            {
                Logger.Debug("Billing : purchased");
                Logger.Debug(purchase.ToString());
                Logger.Debug("Billing : finalizing");
                // A new purchase is acknowledged by its transaction id; restored purchases below
                // skip this step.
                var acknowledgementResult = await CrossInAppBilling.Current.FinalizePurchaseAsync(new[] { purchase.TransactionIdentifier });

                Logger.Debug("Billing : acknowledged : ");
                string acknowledgeId = null;
                // Takes the first id whose flag is true. Example: the results ("x", false), ("t1",
                // true) give "t1", which must equal the purchase's transaction id to proceed.
                foreach (var ack in acknowledgementResult)
                {
                    Logger.Debug("- {0} : {1}", ack.Item1, ack.Item2);
                    if (ack.Item2)
                    {
                        acknowledgeId = ack.Item1;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(acknowledgeId))
                {
                    if (acknowledgeId == purchase.TransactionIdentifier)
                    {
                        ProcessPurchase(purchase);
                    }
                    else
                    {
                        OnPurchaseFailed($"Acknowledge ID is not matching the purchase ID");
                    }
                }
                else
                {
                    OnPurchaseFailed($"Acknowledge ID is expected but is empty");
                }
            }
            else if (purchase.State == PurchaseState.Restored)
            {
                Logger.Debug("Billing : purchase restored");
                Logger.Debug(purchase.ToString());
                ProcessPurchase(purchase);
            }
            else
            {
                Logger.Debug("Billing : Unexpected result of purchase : {0}", purchase.State);
                Logger.Debug(purchase.ToString());
                OnPurchaseFailed(purchase.State.ToString());
            }
        }
        catch (InAppBillingPurchaseException ex)
        {
            Logger.Error(ex, "Billing : Error while purchasing");
            Logger.Error(ex.PurchaseError.ToString());
            // Error occurred with in-app billing purchase.
            if (ex.PurchaseError == PurchaseError.AlreadyOwned)
            {
                // already purchase on google play, but not detected by UnityIAP ? Mark it as purchased
                IsPurchased = true;
                // AlreadyOwned counts as success without acknowledging or calling ProcessPurchase,
                // so no linking and no callback happen on this path.
                IsPurchasing = false;
            }
            else
            { 
                OnPurchaseFailed(ex.PurchaseError.ToString());
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error while purchasing");
            // Something else has gone wrong, log it
            OnPurchaseFailed("Error while purchasing");
        }
        finally
        {
            Logger.Debug("Billing : disconnection");
            // Runs after every outcome, including caught failures, so each purchase attempt ends
            // disconnected.
            await billing.DisconnectAsync();
            Logger.Debug("Billing : disconnected");
        }
	}


	/// <summary>
	/// Always returns Complete, whatever happens next. A restored purchase with a token is marked
	/// purchased and the user is redirected at once. A new purchase is linked through QuameVexAPI,
	/// with FinishPurchase as the callback.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(InAppBillingPurchase purchase)
    {
        IsPurchasing = false;

        Logger.Debug("Processing purchase");

        if(!string.IsNullOrEmpty(AccessToken) )
        {
            if (purchase.State == PurchaseState.Restored)
            {
                Logger.Debug("Skipping association since this is a restored purchase.");
                IsPurchased = true;
                Controller.Instance.HideBusySignal();
                Controller.Instance.RedirectUserBasedOnTier(EventIds.VerifyPurchase, null);
            }
            else
            {
                Logger.Debug("Associating user with purchase.");
                
                QuameVexAPI.Instance.AssociatePurchase(purchase, AccessToken, FinishPurchase);
            }
        }
        else
        {
            Logger.Error("Unable to associate purchase since accessToken is empty.");
            // Even without a token the store is re-checked, so a valid purchase can still be
            // recognised.
            FinishPurchase(EventIds.VerifyPurchase, null);
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// ProcessPurchase passes null here when it skips linking, and the log treats any null as a
    /// failure. Either way, CheckForPurchase decides the final state.
    /// </summary>
    async void FinishPurchase(EventIds eventId, UnityWebRequest webRequest)
    {
        if (webRequest != null)
        {
            Logger.Info($"AssociatePurchase result: {webRequest.responseCode} {webRequest.result} {webRequest.downloadHandler.error} {webRequest.downloadHandler.text}");
        }
        else
        {
            Logger.Warn("AssociatePurchase failed");
        }

        await CheckForPurchase();
    }

	public void OnPurchaseFailed(string error)
	{
        IsPurchasing = false;
        Logger.Error("Purchase failed : " + error + "'");
        // Copying the delegate first means a handler removed between the check and the call cannot
        // cause a null dereference.
        var sub = ProductPurchaseFail;
        sub?.Invoke(null, error);
    }

    /// <summary>
    /// Returns at once while IsPurchased is true, so the store is not asked again until Reset
    /// clears the flag.
    /// </summary>
    public async Task CheckForPurchase()
    {
        Logger.Info("Checking for purchases");
        
        if( IsPurchased )
        { 
	        Logger.Info("skipping, already checked.");
	        return;
        }

        // check purchases
        var billing = CrossInAppBilling.Current;
        try
        {
        	Logger.Debug("Connecting ...");

            var connected = await billing.ConnectAsync();

            if (!connected)
            {
                Logger.Info("Could not connect");
                return;
            }

            Logger.Debug("Connected ...");

            //check purchases
            var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

            // check for null just in case
            if (purchases == null || !purchases.Any() )
            {
                Logger.Info("No purchases done");
                return;
            }

            List<InAppBillingPurchase> validPurchases = new List<InAppBillingPurchase>();

            Logger.Info("Listing purchases : ");

            foreach (var playStorePurchase in purchases)
            {
                // A purchase counts only when its product id equals
                // QuameVexAPIConfig.subscriptionId and its state is Purchased; every other state
                // is ignored.
                var isPurchaseValid = playStorePurchase.ProductId == QuameVexAPIConfig.subscriptionId && playStorePurchase.State == PurchaseState.Purchased;

                Logger.Info("- Valid:{2} | Transastion date:{1} [{0}]", playStorePurchase, playStorePurchase.TransactionDateUtc, isPurchaseValid);

                if (isPurchaseValid)
                {
                    validPurchases.Add(playStorePurchase);
                }
            }

            // The first valid purchase is used; any others are only logged.
            var playStorePurchase2 = validPurchases?.FirstOrDefault();
            
            if (playStorePurchase2 != null)
            { 
                Logger.Info("Subscription purchased natively "  );
                IsPurchased = true;

                try
                {
	                // The Product is built from the store's product id with a null second
	                // argument. A throwing ProductPurchased handler is caught, so IsPurchased
	                // stays true.
	                SubscriptionProduct = new Product(new global::UnityEngine.Purchasing.ProductDefinition(playStorePurchase2.ProductId, global::UnityEngine.Purchasing.ProductType.Subscription), null);
                    ProductPurchased?.Invoke(SubscriptionProduct);
                }
                catch (Exception ex)
                {
	                Logger.Error(ex,"Error while invoking Product purchase callback");
                }
            }
            else
            {
                Logger.Info("No natively subscription purchased found");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error while checking purchases");
        }
        finally
        {
            Logger.Debug("Billing : disconnection");
            await billing.DisconnectAsync();
            Logger.Debug("Billing : disconnected");
        }
    }

    /// <summary>
    /// The first successful fetch is cached. A failed or empty fetch leaves the flag false, so the
    /// next call tries again and LocalizedPrice keeps its current value.
    /// </summary>
    public async Task GetInAppProductsPricing()
    {
        if( _localizedPriceFetched )
        {
            return;
        }

        // get pricing
        Logger.Info("Get InApp product pricing .. ");

        var billing = CrossInAppBilling.Current;
        try
        {
            var connected = await billing.ConnectAsync();

            if (!connected)
            {
                return;
            }

            var itemsInfo = await billing.GetProductInfoAsync(ItemType.Subscription, QuameVexAPIConfig.subscriptionId);

            // Only the first returned item is used.
            foreach( var item in itemsInfo )
            {
                _localizedPrice = item.LocalizedPrice;
                _localizedPriceFetched = true;
                
                Logger.Info("InApp product pricing set to {0}", _localizedPrice);
                break;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error while checking product pricing");
        }
        finally
        {
            await billing.DisconnectAsync();
        }
    }
}
