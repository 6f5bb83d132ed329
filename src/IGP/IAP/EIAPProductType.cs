
/*
 * Lists in-app product kinds; CONSUMABLE is zero and the default.
 */
namespace Fenrivel.IGP.IAP
{
    public enum EIAPProductType
    {
        CONSUMABLE,
        NONCONSUMABLE,
        SUBSCRIPTION
    }
}
