/*
 * Declares ad placement and gender enums, and the interfaces for finishing an in-app purchase. A
 * result exposes its product ID and a finish step, and a handler receives each finished result,
 * checks SKUs for validity and supplies the Android public key.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5
    }

    /// <summary>
    /// This Gender lives in GoogleMobileAds.Api, apart from GoPlaySDK.Gender, and has Unknown as
    /// zero.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }

    public interface IInAppPurchaseResult
    {
        void FinishPurchase ();

        string ProductId { get; }
    }

    public interface IInAppPurchaseHandler
    {
        void OnInAppPurchaseFinished (IInAppPurchaseResult result);

        bool IsValidPurchase (string sku);

        string AndroidPublicKey { get; }
    }
}
