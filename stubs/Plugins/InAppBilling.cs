// Stands in for Plugin.InAppBilling (not served here): only the members the app calls.
// The store answers unpaid: it connects, holds no purchases, a purchase does not go through and
// it knows no product. Only a test's own call (RegisterTestPurchase/RegisterTestProduct) adds one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseError
    {
        AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed, DeveloperError, ItemUnavailable,
        UserCancelled, InvalidProduct, ProductRequestFailed, RestoreFailed, ServiceUnavailable
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public class CrossInAppBilling
    {
        private readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();
        private readonly List<InAppBillingProduct> products = new List<InAppBillingProduct>();

        public static CrossInAppBilling Current { get; } = new CrossInAppBilling();

        /// <summary>For tests only: the store holds a purchase of this product from now on.</summary>
        public static void RegisterTestPurchase(string productId, string purchaseToken) =>
            Current.purchases.Add(new InAppBillingPurchase { ProductId = productId, PurchaseToken = purchaseToken });

        /// <summary>For tests only: the store knows this product at this price from now on.</summary>
        public static void RegisterTestProduct(string productId, string localizedPrice) =>
            Current.products.Add(new InAppBillingProduct { ProductId = productId, LocalizedPrice = localizedPrice });

        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds) =>
            Task.FromResult<IEnumerable<InAppBillingProduct>>(products.Where(p => productIds.Contains(p.ProductId)).ToList());

        // No store to pay at: a purchase never goes through.
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload) =>
            Task.FromResult<InAppBillingPurchase>(null);

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) =>
            Task.FromResult(purchases.Any(p => p.PurchaseToken == purchaseToken));
    }
}
