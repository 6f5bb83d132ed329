using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.HUD.IGP.IAP
{
    /// <summary>
    /// Asset pricing one trick; a trick priced 0 in both currencies is free.
    /// </summary>
    public class IAPTrick : ScriptableObject
    {
        public ETrick m_trick;
        public uint m_nutPrice;
        public uint m_wrenchPrice;
    }
}
