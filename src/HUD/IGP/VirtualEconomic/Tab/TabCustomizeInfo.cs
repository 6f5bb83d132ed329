/*
 * An immutable pair of a part and a set type that describes what a customization tab edits. A tab
 * counts as a set tab whenever its set type is not NONE, and it then reports no part.
 */
using Fenrivel.Customization;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
    public struct TabCustomizeInfo
    {
        private EPart _part;
        private ESetType _set;

        public TabCustomizeInfo(EPart part, ESetType set)
        {
            _part = part;
            _set = set;
        }

        /// <summary>
        /// For example, new TabCustomizeInfo(somePart, someSet) with someSet other than NONE
        /// reports m_part as NONE, even though somePart was stored.
        /// </summary>
        public EPart m_part
        {
            get
            {
                if (m_isSet)
                {
                    return EPart.NONE;
                }
                return _part;
            }
        }

        public ESetType m_set
        {
            get
            {
                return _set;
            }
        }

        public bool m_isSet
        {
            get
            {
                return _set != ESetType.NONE;
            }
        }
    }
}
