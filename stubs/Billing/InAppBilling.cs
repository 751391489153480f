// Stands in for Plugin.InAppBilling (the store's billing service, here Google Play's): it connects, gives each
// product asked for a price in the user's currency and format, and answers every purchase unpaid: no payment can be
// made on this host, so PurchaseAsync fails with PurchaseError.PaymentInvalid. The purchases it knows are only
// those a test adds itself (InAppBillingImplementation.AddPurchase); a running app never gets one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.InAppBilling {
    /// <summary>
    /// Unlike the real plugin, nothing here reaches a store: ConnectAsync always returns true and
    /// only counts connections. Every other call checks that count and throws ServiceDisconnected
    /// while it is 0.
    /// </summary>
    public static class CrossInAppBilling {
        private static readonly InAppBillingImplementation Implementation = new InAppBillingImplementation();

        public static IInAppBilling Current => Implementation;
    }

    public interface IInAppBilling {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, CancellationToken cancellationToken = default);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null,
            string subOfferToken = null, CancellationToken cancellationToken = default);

        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public sealed class InAppBillingImplementation : IInAppBilling {
        /// <summary>
        /// What each product costs, in US dollars; the store shows it in the user's currency format.
        /// </summary>
        private const decimal Price = 4.99m;

        private readonly object _lock = new object();
        private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();
        private int _connections;

        internal InAppBillingImplementation() {
        }

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) {
            lock (_lock) {
                _connections++;
            }
            return Task.FromResult(true);
        }

        public Task DisconnectAsync() {
            lock (_lock) {
                _connections = Math.Max(0, _connections - 1);
            }
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) {
            CheckConnected();
            // The price is formatted with the current culture's currency symbol while CurrencyCode
            // stays USD, and no conversion is made, so under fr-FR LocalizedPrice reads "4,99 €".
            // The invariant culture is replaced by en-US, which gives "$4.99".
            var culture = CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture) ? CultureInfo.GetCultureInfo("en-US") : CultureInfo.CurrentCulture;
            // Every id asked for comes back as a product named and described by that id, and
            // itemType is ignored; the real plugin returns only products the store knows.
            var products = productIds.Select(id => new InAppBillingProduct {
                ProductId = id,
                Name = id,
                Description = id,
                CurrencyCode = "USD",
                MicrosPrice = (long) (Price * 1000000),
                LocalizedPrice = Price.ToString("C", culture)
            }).ToList();
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(products);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, CancellationToken cancellationToken = default) {
            CheckConnected();
            lock (_lock) {
                // Returns every purchase, whatever itemType is asked for.
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());
            }
        }

        /// <summary>
        /// No payment can be made here: every purchase ends unpaid.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null,
                string subOfferToken = null, CancellationToken cancellationToken = default) {
            CheckConnected();
            lock (_lock) {
                if (_purchases.Any(p => p.ProductId == productId && p.State == PurchaseState.Purchased)) {
                    return Task.FromException<InAppBillingPurchase>(
                        new InAppBillingPurchaseException(PurchaseError.AlreadyOwned, "The item is already owned: " + productId));
                }
            }
            return Task.FromException<InAppBillingPurchase>(
                new InAppBillingPurchaseException(PurchaseError.PaymentInvalid, "The payment for " + productId + " was not made"));
        }

        /// <summary>
        /// Acknowledges the purchases it knows.
        /// </summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier) {
            CheckConnected();
            lock (_lock) {
                var results = transactionIdentifier.Select(id => {
                    var purchase = _purchases.FirstOrDefault(p => p.TransactionIdentifier == id);
                    if (purchase != null) {
                        purchase.IsAcknowledged = true;
                    }
                    return (id, purchase != null);
                }).ToList();
                return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
            }
        }

        /// <summary>
        /// For tests only: the account owns a purchase of this product from now on.
        /// </summary>
        public InAppBillingPurchase AddPurchase(string productId) {
            var purchase = new InAppBillingPurchase {
                Id = Guid.NewGuid().ToString("N"),
                ProductId = productId,
                ProductIds = new[] { productId },
                TransactionDateUtc = DateTime.UtcNow,
                AutoRenewing = true,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                State = PurchaseState.Purchased,
                IsAcknowledged = true
            };
            lock (_lock) {
                _purchases.Add(purchase);
            }
            return purchase;
        }

        /// <summary>
        /// For tests only: the account owns nothing any more.
        /// </summary>
        public void ClearPurchases() {
            lock (_lock) {
                _purchases.Clear();
            }
        }

        private void CheckConnected() {
            lock (_lock) {
                if (_connections == 0) {
                    throw new InAppBillingPurchaseException(PurchaseError.ServiceDisconnected, "The billing service is not connected");
                }
            }
        }
    }

    public class InAppBillingProduct {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }

        public string CurrencyCode { get; set; }

        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase {
        public string Id { get; set; }

        /// <summary>
        /// The order id, which the app acknowledges the purchase with.
        /// </summary>
        public string TransactionIdentifier => Id;

        public DateTime TransactionDateUtc { get; set; }

        public string ProductId { get; set; }

        public IList<string> ProductIds { get; set; }

        public bool AutoRenewing { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public bool? IsAcknowledged { get; set; }

        public override string ToString() {
            return "ProductId:" + ProductId + " | AutoRenewing:" + AutoRenewing + " | State:" + State + " | Id:" + Id;
        }
    }

    public enum ItemType {
        InAppPurchase,
        InAppPurchaseConsumable,
        Subscription
    }

    public enum PurchaseState {
        Purchased,
        Canceled,
        Purchasing,
        Failed,
        Restored,
        Deferred,
        PaymentPending,
        Unknown
    }

    public enum PurchaseError {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ItemUnavailable,
        GeneralError,
        UserCancelled,
        AppleTermsConditionsChanged,
        RestoreFailed,
        ServiceUnavailable,
        AlreadyOwned,
        NotOwned,
        FeatureNotSupported,
        ServiceDisconnected,
        ServiceTimeout,
        DeveloperError,
        Unknown
    }

    public class InAppBillingPurchaseException : Exception {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message) {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
