/*
 * Adapts the store purchasing library to the game's IIAPProvider interface. The constructor
 * registers every configured product. Initialize hands this object to UnityPurchasing, which later
 * calls back OnInitialized or OnInitializeFailed, and calls ProcessPurchase or OnPurchaseFailed
 * for purchases. Products are exposed wrapped in UnityProductAdaptor, and results are forwarded
 * through the three events.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine;

namespace Fenrivel.IGP.IAP
{
    public class UnityIAPProvider : IStoreListener, IIAPProvider
    {
        public event OnInitializeIAP me_onInitializeIAP;
        public event OnPurchaseResult me_onPurchaseResult;
        public event OnRestoreTransactionResult me_onRestoreTransaction;
        IStoreController _controller;
        IExtensionProvider _extensions;
        IProduct[] _allProduct;
        ConfigurationBuilder _configure;

        public UnityIAPProvider(UnityProductIDList unityProductIDList)
        {
            UnityProductID[] itemProductIDs = unityProductIDList.m_iapProductIDList;
            _configure = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < itemProductIDs.Length; ++i)
            {
                // Each product is registered under its main ID, with the per-store IDs from
                // GetStoreIDs.
                _configure.AddProduct(itemProductIDs[i].m_mainID, itemProductIDs[i].m_type, itemProductIDs[i].GetStoreIDs());
            }
        }

        public IProduct GetProduct(string id)
        {
            // Needs OnInitialized to have set _controller; a new adaptor is created on every call.
            return new UnityProductAdaptor(_controller.products.WithID(id));
        }

        public bool m_isInitialized
        {
            get
            {
                // Becomes true only in OnInitialized; a failed initialisation leaves it false.
                return (_controller != null && _extensions != null);
            }
        }

        public void Initialize()
        {
            UnityPurchasing.Initialize(this, _configure);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            // Snapshot of all products, taken once at initialisation; m_allProduct returns it and
            // HasAnyPurchase scans it.
            _allProduct = new IProduct[_controller.products.all.Length];
            for (int i = 0; i < _controller.products.all.Length; i++)
            {
                _allProduct[i] = new UnityProductAdaptor(_controller.products.all[i]);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Only failure raises me_onInitializeIAP, with the reason text; success raises no
            // event.
            if (me_onInitializeIAP != null)
            {
                me_onInitializeIAP(error.ToString());
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (me_onPurchaseResult != null)
            {
                me_onPurchaseResult(p.ToString(), new UnityProductAdaptor(i));
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (me_onPurchaseResult != null)
            {
                // A null error string marks success, while OnPurchaseFailed passes the failure
                // reason.
                me_onPurchaseResult(null, new UnityProductAdaptor(e.purchasedProduct));
            }
            // Complete tells the purchasing library the purchase is finished here, so it is not
            // kept pending.
            return PurchaseProcessingResult.Complete;
        }

        public void StartPurchaseProcess(string id)
        {
            _controller.InitiatePurchase(id);
        }

        public void RestoreTransaction()
        {
            // Restore goes through the Apple extension on iPhone; every other platform throws.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IAppleExtensions appleMethod = _extensions.GetExtension<IAppleExtensions>();
                appleMethod.RestoreTransactions((bool result) =>
                {
                    if (me_onRestoreTransaction != null)
                    {
                        me_onRestoreTransaction(result);
                    }
                });
            }
            else
            {
                throw new System.NotSupportedException("Not support other than apple platform.");
            }
        }

        public IProduct[] m_allProduct
        {
            get { return _allProduct; }
        }


        public bool HasAnyPurchase()
        {
            // The null check in the loop condition makes this return false before initialisation.
            for (int i = 0; _allProduct != null && i < _allProduct.Length; i++)
            {
                if (_allProduct[i].m_hasReceipt)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
