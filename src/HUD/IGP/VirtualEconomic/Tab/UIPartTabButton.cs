/*
 * A tab button that holds the part or set it edits and returns them as a new TabCustomizeInfo on
 * every read.
 */
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
    public class UIPartTabButton : UITabButton
    {
        [SerializeField]
        private EPart _modelPart;

        [SerializeField]
        private ESetType _set;

        /// <summary>
        /// Editor validation resets the part to NONE once a set is chosen. This matches how
        /// TabCustomizeInfo ignores the part on set tabs.
        /// </summary>
        private void OnValidate()
        {
            if (_set != ESetType.NONE)
            {
                _modelPart = EPart.NONE;
            }
        }

        public TabCustomizeInfo m_tabCustomizeInfo
        {
            get
            {
                return new TabCustomizeInfo(_modelPart, _set);
            }
        }
    }
}
