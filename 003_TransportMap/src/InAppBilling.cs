/*
 * Wraps the Plugin.InAppBilling store service for one-time in-app products. It can buy a product,
 * check whether one is already owned, and read a product's store price. Every method connects to
 * the store, does its work and disconnects in a finally block, so each call opens and closes its
 * own connection and no state is kept between calls. Outcomes reach the user through the app's
 * notification manager, using text from VResources. Failures become false or an empty string
 * instead of exceptions escaping to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using TransportMap.Data;

namespace TransportMap
{
    public static class InAppBilling
    {
        /// <summary>
        /// Returns true in three cases: no purchase is needed, the product is already owned, or a
        /// new purchase succeeds. On Android the purchase must also be acknowledged. Every other
        /// outcome returns false.
        /// </summary>
        public static async Task<bool> PurchaseItem(string productId, string payload)
        {
            // Returns before touching the store, so no connection is opened when MapVM reports
            // nothing to buy.
            if (!MapVM.Instance.NeedToPurchase)
                return true;

            var billing = CrossInAppBilling.Current;

            try
            {
                bool success = await billing.ConnectAsync(true);
                if (!success)
                {
                    MapVM.Instance.NotificationManager.Notify(VResources.Get("offline_purchase"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                // The comparison with true handles a null purchase list. There, the ?. operator
                // yields null rather than false, so a null list counts as not purchased.
                bool alreadyPurchased = purchases?.Any(p => p.ProductId == productId) == true;

                if (alreadyPurchased)
                {
                    // An owned product counts as restored, and PurchaseAsync is not called a
                    // second time.
                    MapVM.Instance.NotificationManager.Notify(VResources.Get("already_purchased_restored"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                    return true;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, null);
                if (purchase == null)
                {
                    MapVM.Instance.NotificationManager.Notify(VResources.Get("purchase_error"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                    return false;
                }

                // On Android the method returns the acknowledgement result. If acknowledging
                // fails, the caller gets false even though PurchaseAsync returned a purchase.
                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    return await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                return true;
            }
            catch (InAppBillingPurchaseException pur_ex)
            {
                string message = string.Empty;

                // Maps the known purchase errors to texts. An error not listed here leaves the
                // message empty. The method returns false in every case.
                switch (pur_ex.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.PaymentInvalid:
                        message = "One of hte payment parameters was not recognized by app store. Payment seems to be invalid, please try again.";
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        message = "User is not allowed to authorize payments. Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    case PurchaseError.DeveloperError:
                        message = "Developer issue.";
                        break;
                    case PurchaseError.ItemUnavailable:
                        message = "Product sku not available.";
                        break;
                    case PurchaseError.UserCancelled:
                        message = "User cancelled the purchase.";
                        break;
                    case PurchaseError.InvalidProduct:
                        message = "The requested product is invalid.";
                        break;
                    case PurchaseError.ProductRequestFailed:
                        message = "The product request failed.";
                        break;
                    case PurchaseError.RestoreFailed:
                        message = "Restoring the transaction failed.";
                        break;
                    case PurchaseError.ServiceUnavailable:
                        message = "Network connection is down.";
                        break;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is shown with its full ToString text appended to the
                // localized prefix.
                MapVM.Instance.NotificationManager.Notify(VResources.Get("purchase_exception") + " " + ex.ToString(), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns after a failed connection or a
                // missing purchase.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Returns true only when the store's purchase list contains productId. Unlike
        /// PurchaseItem, it ignores NeedToPurchase. When showRes is false it stays silent.
        /// </summary>
        public static async Task<bool> WasItemPurchased(string productId, bool showRes = false)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                bool success = await billing.ConnectAsync(true);
                if (!success)
                {
                    if(showRes)
                        MapVM.Instance.NotificationManager.Notify(VResources.Get("offline_verify"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                bool alreadyPurchased = false;
                if (purchases != null)
                {
                    // Linear search that stops at the first purchase whose ProductId matches.
                    foreach (var p in purchases)
                    {
                        if (p.ProductId == productId)
                        {
                            alreadyPurchased = true;
                            break;
                        }
                    }
                }

                if (alreadyPurchased)
                {
                    if(showRes)
                        MapVM.Instance.NotificationManager.Notify(VResources.Get("already_purchased"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                    return true;
                }

                if(showRes)
                    MapVM.Instance.NotificationManager.Notify(VResources.Get("please_purchase"), onClickCommand: null, duration: 4000, positiveButtonTitle: "OK");
                return false;
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return false;
        }

        /// <summary>
        /// Looks up one product's localized price string. Returns an empty string when the store is
        /// unreachable, the product is missing from the reply, or anything throws.
        /// </summary>
        public static async Task<string> GetLocalizedPrice(string productId)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                bool success = await billing.ConnectAsync(true);
                if (!success) return "";

                // Only this one id is requested, but each returned item is still checked against
                // productId before its price is used.
                var items = await billing.GetProductInfoAsync(ItemType.InAppPurchase, new string[] { productId });
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (item.ProductId == productId)
                        {
                            return item.LocalizedPrice;
                        }
                    }
                }
            }
            catch (InAppBillingPurchaseException) { }
            catch (Exception) { }
            finally
            {
                // Disconnects even after the early empty-string return for a failed connection.
                await billing.DisconnectAsync();
            }
            return "";
        }
    }
}
