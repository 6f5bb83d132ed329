/*
 * Holds the player's purchased model-set keys and virtual-good amounts, and converts them to and
 * from a JSON-style dictionary. DeserializeJson replaces both collections and then raises
 * me_onDeserialize.
 */
using System;
using System.Collections.Generic;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class PurchaseSerializeInfo
    {
        public HashSet<string> m_buyModelSetKeys { get; private set; }
        public Dictionary<string, int> m_buyVirtualGoodAmounts { get; private set; }
        public event Action<PurchaseSerializeInfo> me_onDeserialize;

        public PurchaseSerializeInfo()
        {
            m_buyModelSetKeys = new HashSet<string>();
            m_buyVirtualGoodAmounts = new Dictionary<string, int>();
        }

        public void DeserializeJson(Dictionary<string, object> jsonDict)
        {
            // Both collections are cleared first, so keys missing from the input leave them empty
            // rather than keeping old data.
            m_buyModelSetKeys.Clear();
            m_buyVirtualGoodAmounts.Clear();

            // The value must be exactly a string[]; any other list type is ignored. Duplicate keys
            // collapse in the set.
            if (jsonDict.ContainsKey("ModelSetGoods") && jsonDict["ModelSetGoods"] is string[])
            {
                string[] keys = jsonDict["ModelSetGoods"] as string[];
                for (int i = 0; i < keys.Length; i++)
                {
                    m_buyModelSetKeys.Add(keys[i]);
                }
            }
            if (jsonDict.ContainsKey("VirtualGoods") && jsonDict["VirtualGoods"] is Dictionary<string, object>)
            {
                Dictionary<string, object> goodsAmounts = jsonDict["VirtualGoods"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> pair in goodsAmounts)
                {
                    // Convert.ToInt32 accepts numeric values and numeric strings, rounding
                    // fractional values to the nearest even integer, so 2.5 becomes 2.
                    m_buyVirtualGoodAmounts.Add(pair.Key, Convert.ToInt32(pair.Value));
                }
            }

            if (me_onDeserialize != null)
            {
                me_onDeserialize(this);
            }
        }

        public Dictionary<string, object> SerializeJson()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            string[] keys = new string[m_buyModelSetKeys.Count];
            m_buyModelSetKeys.CopyTo(keys);
            result.Add("ModelSetGoods", keys);
            // The live dictionary is stored, not a copy, so later changes to amounts show up in
            // the returned result.
            result.Add("VirtualGoods", m_buyVirtualGoodAmounts);
            return result;
        }
    }
}
