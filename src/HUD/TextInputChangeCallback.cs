/*
 * Passes each input change to whichever handler is assigned to m_onInputChanged, if any.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD
{
	public class TextInputChangeCallback : MonoBehaviour
	{
		public Action<UIInput> m_onInputChanged;

		private void OnInputChanged(UIInput uiInput)
		{
			if(m_onInputChanged != null)
			{
				m_onInputChanged(uiInput);
			}
		}
	}
}
