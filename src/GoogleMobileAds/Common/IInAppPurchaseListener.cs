/*
 * Internal contract that fires the purchase-finished and SKU-validity callbacks.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    interface IInAppPurchaseListener {
        void FireOnInAppPurchaseFinished (IInAppPurchaseResult result);
        bool FireIsValidPurchase (string sku);
    }
}
