using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
	/// <summary>
	/// A tab of a UITabManager: a click reports it to the manager, which shows its selected look.
	/// </summary>
	public class UITabButton : MonoBehaviour
	{
		[SerializeField] private GameObject _selectedObject;

		public event Action<UITabButton> me_onClick;

		public bool m_select
		{
			set { _selectedObject.SetActive(value); }
		}

		private void OnClick()
		{
			if (me_onClick != null)
			{
				me_onClick(this);
			}
		}
	}
}
