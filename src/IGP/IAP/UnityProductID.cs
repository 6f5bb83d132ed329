/*
 * Holds one product's inspector-edited IDs and type; UnityProductIDList is the asset listing them,
 * which UnityIAPProvider reads to register products.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Fenrivel.IGP.IAP
{
    [System.Serializable]
    public class UnityProductID
    {
        [SerializeField]
        string _mainID;
        [SerializeField]
        string _googleStoreID;
        [SerializeField]
        string _appleStoreID;
        [SerializeField]
        ProductType _type;
        public string m_mainID
        {
            get { return _mainID; }
        }
        public ProductType m_type
        {
            get { return _type; }
        }

        /// <summary>
        /// Adds only non-empty store IDs, each tagged with its store name, so a product with just a
        /// Google ID gets one entry and one with neither gets an empty IDs.
        /// </summary>
        public IDs GetStoreIDs()
        {
            IDs result = new IDs();
            if (!string.IsNullOrEmpty(_googleStoreID))
            {
                result.Add(_googleStoreID, GooglePlay.Name);
            }
            if (!string.IsNullOrEmpty(_appleStoreID))
            {
                result.Add(_appleStoreID, AppleAppStore.Name);
            }
            return result;
        }
    }
    public class UnityProductIDList : ScriptableObject
    {
        [SerializeField]
        UnityProductID[] _iapProductIDList;
        public UnityProductID[] m_iapProductIDList
        {
            get { return _iapProductIDList; }
        }
    }
}
