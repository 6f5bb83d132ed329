/*
 * Picks either the bike or the character UITabManager by model category, shows only that one, and
 * tracks its selected tab as a UIPartTabButton. Both managers report tab changes to OnTabChange.
 * OnTabChange stores the new button and forwards its TabCustomizeInfo through
 * me_onCustomTabChange.
 */
using System;
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
    [Serializable]
    public class CustomizationTabManager
    {
        public UITabManager m_bikeTabManager;
        public UITabManager m_characterTabManager;

        private UIPartTabButton _currentPartTabButton;

        public EModelCategory m_modelCategory
        {
            get;
            private set;
        }

        public event System.Action<TabCustomizeInfo> me_onCustomTabChange;

        public EPart m_currentPart
        {
            get
            {
                if (_currentPartTabButton != null)
                {
                    return _currentPartTabButton.m_tabCustomizeInfo.m_part;
                }

                return EPart.NONE;
            }
        }

        public TabCustomizeInfo m_currentCustomTab
        {
            get
            {
                return _currentPartTabButton.m_tabCustomizeInfo;
            }
        }

        /// <summary>
        /// Attaches the handlers, so tab changes are forwarded only after this runs. Each extra
        /// call adds another subscription on both managers.
        /// </summary>
        public void Initialize(EModelCategory modelCategory)
        {
            SwitchModelCategory(modelCategory);
            m_bikeTabManager.me_onTabChange += OnTabChange;
            m_characterTabManager.me_onTabChange += OnTabChange;
        }

        /// <summary>
        /// Any category other than HUMANOID or BIKE leaves the category, the visible manager and
        /// the current tab unchanged. The current tab is read from the shown manager's selection.
        /// The as-cast yields null when that selection is not a UIPartTabButton, and m_currentPart
        /// then reports NONE.
        /// </summary>
        public void SwitchModelCategory(EModelCategory modelCategory)
        {
            if (modelCategory == EModelCategory.HUMANOID)
            {
                m_modelCategory = modelCategory;
                m_characterTabManager.gameObject.SetActive(true);
                m_bikeTabManager.gameObject.SetActive(false);
                _currentPartTabButton = m_characterTabManager.m_currentSelectTab as UIPartTabButton;
            }
            else if (modelCategory == EModelCategory.BIKE)
            {
                m_modelCategory = modelCategory;
                m_characterTabManager.gameObject.SetActive(false);
                m_bikeTabManager.gameObject.SetActive(true);
                _currentPartTabButton = m_bikeTabManager.m_currentSelectTab as UIPartTabButton;
            }
        }

        private void OnTabChange(UITabButton tabButton)
        {
            _currentPartTabButton = tabButton as UIPartTabButton;

            if (me_onCustomTabChange != null)
            {
                me_onCustomTabChange(_currentPartTabButton.m_tabCustomizeInfo);
            }
        }
    }
}
