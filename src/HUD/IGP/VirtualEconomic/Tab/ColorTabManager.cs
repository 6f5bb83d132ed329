/*
 * Keeps the child ColorTabButton components working as a tab group keyed by colour mask, where
 * only one tab is selected at a time. Awake collects the buttons, keeps the first one already
 * marked active and clears the active flag on the rest. If no button is active, it forces the
 * first button active and enabled. It also wires each button's callbacks back to this component.
 * The public setters pick buttons by a bitwise AND of their mask with the given mask, so one call
 * can change several tabs. Clicking a different tab, or disabling the active one, moves the active
 * tab, but only a click raises me_onTabChanged.
 */
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
    /// <summary>
    /// 負責管理顏色們的 Tab
    /// </summary>
    public class ColorTabManager : MonoBehaviour
    {
        [HideInInspector]
        public VirtualEconomicHUD m_virtualEconomicHUD;

        /// <summary>
        /// Filled once in Awake in GetComponentsInChildren order. That order decides which tab is
        /// active by default, which tab EnableColorTab falls back to, and which tab SetColorTab and
        /// GetColorTab match first.
        /// </summary>
        private ColorTabButton[] _colorTabButtons;

        /// <summary>
        /// The one tab whose m_active is true. It becomes null only when EnableColorTab finds no
        /// enabled tab.
        /// </summary>
        private ColorTabButton _currentActiveColorTab;
        public event System.Action<EColorMask> me_onTabChanged;

        /// <summary>
        /// Returns EColorMask.NONE when no tab is active, for example after every tab has been
        /// disabled.
        /// </summary>
        public EColorMask m_currentColorMask
        {
            get
            {
                if (_currentActiveColorTab != null)
                {
                    return _currentActiveColorTab.m_colorMask;
                }

                return EColorMask.NONE;
            }
        }

        private void Awake()
        {
            // 先找出目前所有的 ColorTabButton
            Component[] colorTabButtons = GetComponentsInChildren(typeof(ColorTabButton));
            _colorTabButtons = new ColorTabButton[colorTabButtons.Length];

            for (int i = 0; i < colorTabButtons.Length; i++)
            {
                _colorTabButtons[i] = colorTabButtons[i] as ColorTabButton;
                // Only the first button found with m_active set keeps it. Any later button that
                // was also active is cleared, so at most one tab starts active.
                if (_currentActiveColorTab == null && _colorTabButtons[i].m_active)
                {
                    _currentActiveColorTab = _colorTabButtons[i];
                }
                else
                {
                    _colorTabButtons[i].m_active = false;
                }
                // Both callbacks are plain assignments, so any handler the button already had is
                // replaced.
                _colorTabButtons[i].me_OnBuyUseButtonClick = OnBuyUseButtonClick;
                _colorTabButtons[i].me_onClick = OnTabClick;
            }

            // Falls back to the first child button and also forces it enabled. This step needs at
            // least one ColorTabButton under this object.
            if (_currentActiveColorTab == null)
            {
                _currentActiveColorTab = _colorTabButtons[0];
                _currentActiveColorTab.m_enable = true;
                _currentActiveColorTab.m_active = true;
            }
        }

        public void ShowUseBuyButton(EColorMask colorMask, bool show)
        {
            for (int i = 0; i < _colorTabButtons.Length; i++)
            {
                // A tab matches when it shares any bit with colorMask. For example, a tab with
                // mask bits 0b0011 is matched by a colorMask of 0b0010.
                if ((_colorTabButtons[i].m_colorMask & colorMask) > 0)
                {
                    _colorTabButtons[i].m_showBuyUseButton = show;
                }
            }
        }

        public void LockUseBuyButtonTab(EColorMask colorMask, bool lockBoolean)
        {
            for (int i = 0; i < _colorTabButtons.Length; i++)
            {
                if ((_colorTabButtons[i].m_colorMask & colorMask) > 0)
                {
                    _colorTabButtons[i].m_lock = lockBoolean;
                }
            }
        }

        /// <summary>
        /// Enables or disables every matching tab, and a disabled tab also loses its buy/use
        /// button. If the active tab ends up disabled, the first enabled tab in array order becomes
        /// active. If no tab is enabled, no tab stays active. This switch raises no me_onTabChanged
        /// event.
        /// </summary>
        public void EnableColorTab(EColorMask colorMask, bool enable)
        {
            for (int i = 0; i < _colorTabButtons.Length; i++)
            {
                if ((_colorTabButtons[i].m_colorMask & colorMask) > 0)
                {
                    _colorTabButtons[i].m_enable = enable;
                    if (!enable)
                    {
                        _colorTabButtons[i].m_showBuyUseButton = false;
                    }
                }
            }

            if (_currentActiveColorTab == null || !_currentActiveColorTab.m_enable)
            {
                _currentActiveColorTab = null;
                for (int i = 0; i < _colorTabButtons.Length; i++)
                {
                    if (_colorTabButtons[i].m_enable)
                    {
                        _currentActiveColorTab = _colorTabButtons[i];
                        break;
                    }
                }

                if (_currentActiveColorTab != null)
                {
                    for (int i = 0; i < _colorTabButtons.Length; i++)
                    {
                        _colorTabButtons[i].m_active = false;
                    }
                    _currentActiveColorTab.m_active = true;
                }
                // 根本就沒有一個有啟動的 color tab
                else
                {
                    for (int i = 0; i < _colorTabButtons.Length; i++)
                    {
                        _colorTabButtons[i].m_active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, the break means only the first matching tab in array order
        /// gets the colour.
        /// </summary>
        public void SetColorTab(EColorMask colorMask, Color color)
        {
            for (int i = 0; i < _colorTabButtons.Length; i++)
            {
                if ((_colorTabButtons[i].m_colorMask & colorMask) > 0)
                {
                    _colorTabButtons[i].m_color = color;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the colour of the first matching tab. When no tab matches, it returns a default
        /// Color with every component zero.
        /// </summary>
        public Color GetColorTab(EColorMask colorMask)
        {
            for (int i = 0; i < _colorTabButtons.Length; i++)
            {
                if ((_colorTabButtons[i].m_colorMask & colorMask) > 0)
                {
                    return _colorTabButtons[i].m_color;
                }
            }

            return new Color();
        }

        void OnBuyUseButtonClick()
        {
        }

        /// <summary>
        /// Clicking the tab that is already active does nothing, so me_onTabChanged fires only on a
        /// real change of tab.
        /// </summary>
        void OnTabClick(ColorTabButton clickedTab)
        {
            if (_currentActiveColorTab != clickedTab)
            {
                for (int i = 0; i < _colorTabButtons.Length; i++)
                {
                    if (_colorTabButtons[i] != clickedTab)
                    {
                        _colorTabButtons[i].m_active = false;
                    }
                }
                clickedTab.m_active = true;
                _currentActiveColorTab = clickedTab;

                if (me_onTabChanged != null)
                {
                    me_onTabChanged(_currentActiveColorTab.m_colorMask);
                }
            }
        }

        void OnDestroy()
        {
            // Dropping every subscriber here releases listeners that never unsubscribed, together
            // with this component.
            me_onTabChanged = null;
        }
    }
}
