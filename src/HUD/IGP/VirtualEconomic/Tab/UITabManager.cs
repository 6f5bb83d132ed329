using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
	/// <summary>
	/// One selected tab among the UITabButtons below it (the default tab, or the first one, to
	/// start). Clicking another tab selects it and raises me_onTabChange.
	/// </summary>
	public class UITabManager : MonoBehaviour
	{
		[SerializeField] private UITabButton _defaultTab;

		private UITabButton[] _tabs;
		private UITabButton _currentSelectTab;

		public event Action<UITabButton> me_onTabChange;

		/// <summary>
		/// Ready before this object has woken, as the tabs are gathered on first use.
		/// </summary>
		public UITabButton m_currentSelectTab
		{
			get
			{
				if (_tabs == null)
				{
					_tabs = GetComponentsInChildren<UITabButton>(true);
					for (int i = 0; i < _tabs.Length; ++i)
					{
						_tabs[i].me_onClick += OnTabClick;
					}
					Select(_defaultTab != null ? _defaultTab : _tabs[0]);
				}
				return _currentSelectTab;
			}
		}

		private void Awake()
		{
			_currentSelectTab = m_currentSelectTab;
		}

		private void Select(UITabButton tab)
		{
			_currentSelectTab = tab;
			for (int i = 0; i < _tabs.Length; ++i)
			{
				_tabs[i].m_select = _tabs[i] == tab;
			}
		}

		private void OnTabClick(UITabButton tab)
		{
			if (tab != _currentSelectTab)
			{
				Select(tab);
				if (me_onTabChange != null)
				{
					me_onTabChange(tab);
				}
			}
		}
	}
}
