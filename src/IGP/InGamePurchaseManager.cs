/*
 * Keeps one instance across scene loads. On the first Initialize call it loads the product list
 * from Resources, creates and starts the IAP provider, and builds the VirtualEconomicManager on
 * top of it.
 */
using UnityEngine;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;

namespace Fenrivel.IGP
{
    public class InGamePurchaseManager : MonoBehaviour
    {
        public IIAPProvider m_iapManager { get; private set; }
        public VirtualEconomicManager m_virtualEconomicManager { get; private set; }
        private static InGamePurchaseManager _cach;

        bool _isInitialized;
        void Awake()
        {
            _isInitialized = false;
            // A later copy destroys its own game object and returns before _cach is set, so the
            // first instance stays.
            if (_cach != null)
            {
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);
            _cach = this;
        }

        public void Initialize(PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, PlayerProfile localProfile, CustomizeAssetCollection customizeAssetCollection)
        {
            if (!_isInitialized)
            {
                UnityProductIDList unityProductIDList = Resources.Load<UnityProductIDList>("IAPItems/SEAUnityProductIDList");
                m_iapManager = new UnityIAPProvider(unityProductIDList);
                // Store initialisation finishes later through the provider's callbacks, so the
                // provider may not be ready when this method returns.
                m_iapManager.Initialize();
                m_virtualEconomicManager = new VirtualEconomicManager(m_iapManager, playerMoney, purchaseSerializeInfo, localProfile, customizeAssetCollection);
                _isInitialized = true;
            }
        }

        void OnApplicationQuit()
        {
            m_virtualEconomicManager.OnApplicationQuit();
        }
    }
}
