/*
 * Wraps a purchasing library Product behind the game's IProduct interface. Each property is read
 * straight from the wrapped product, its metadata or its definition, and the product type is
 * translated into EIAPProductType.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

namespace Fenrivel.IGP.IAP
{
    public class UnityProductAdaptor : IProduct
    {
        Product _unityProduct;
        public UnityProductAdaptor(Product unityProduct)
        {
            _unityProduct = unityProduct;
        }
        /// <summary>
        /// Receipt and transaction data are read from the wrapped product on each access, not
        /// captured when the adaptor is made.
        /// </summary>
        public bool m_hasReceipt
        {
            get { return _unityProduct.hasReceipt; }
        }
        public bool m_availableForPurchase
        {
            get { return _unityProduct.availableToPurchase; }
        }
        public string m_localizeDesc
        {
            get { return _unityProduct.metadata.localizedDescription; }
        }
        public string m_localizePriceStr
        {
            get { return _unityProduct.metadata.localizedPriceString; }
        }
        public string m_localizeTitle
        {
            get { return _unityProduct.metadata.localizedTitle; }
        }
        /// <summary>
        /// The cross-store ID; m_storeID below gives the store-specific one.
        /// </summary>
        public string m_mainID
        {
            get { return _unityProduct.definition.id; }
        }
        public string m_receipt
        {
            get { return _unityProduct.receipt; }
        }
        public string m_storeID
        {
            get { return _unityProduct.definition.storeSpecificId; }
        }
        public string m_transactionID
        {
            get { return _unityProduct.transactionID; }
        }
        public EIAPProductType m_type
        {
            get {
                // Maps the three supported types one to one; any other product type throws
                // NotImplementedException when this property is read.
                if (_unityProduct.definition.type == ProductType.Consumable)
                {
                    return EIAPProductType.CONSUMABLE;
                }
                else if (_unityProduct.definition.type == ProductType.NonConsumable)
                {
                    return EIAPProductType.NONCONSUMABLE;
                }
                else if (_unityProduct.definition.type == ProductType.Subscription)
                {
                    return EIAPProductType.SUBSCRIPTION;
                }
                throw new NotImplementedException("Doesn't implement for " + _unityProduct.definition.type.ToString());
            }
        }
    }
}
