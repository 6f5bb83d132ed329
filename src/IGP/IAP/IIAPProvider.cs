using UnityEngine;

#if !UNITY_WEBGL && !UNITY_WINRT
using VoxelBusters.Utility;
#endif

using VoxelBusters.NativePlugins;

using Fenrivel.Customization;

namespace Fenrivel.IGP.IAP
{
    public interface IIAPProvider
    {
        event OnInitializeIAP me_onInitializeIAP;
        event OnPurchaseResult me_onPurchaseResult;
        event OnRestoreTransactionResult me_onRestoreTransaction;

        IProduct[] m_allProduct { get; }
        bool m_isInitialized { get; }
        void Initialize();
        void StartPurchaseProcess(string id);   
        IProduct GetProduct(string id);
        void RestoreTransaction();
        bool HasAnyPurchase();
    }

    public interface IProduct
    {
        string m_mainID { get; }
        string m_storeID { get; }
        string m_localizePriceStr { get; }
        string m_localizeTitle { get; }
        string m_localizeDesc { get; }
        bool m_hasReceipt { get; }
        string m_receipt { get; }
        bool m_availableForPurchase { get; }
        string m_transactionID { get; }
        EIAPProductType m_type { get; }
    }

    public delegate void OnInitializeIAP(string error);
    public delegate void OnPurchaseResult(string error , IProduct product);
    public delegate void OnRestoreTransactionResult(bool success);
}
