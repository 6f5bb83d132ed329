using System;
using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Two-choice switch: each click swaps between the first and the second choice, shows the
	/// chosen one's object and reports whether the first choice is now selected.
	/// </summary>
	public class ToggleButton : MonoBehaviour
	{
		[SerializeField] private GameObject _firstChoiceObject;
		[SerializeField] private GameObject _secondChoiceObject;

		public event Action<bool> me_onToggleChanged;

		private bool _firstChoiceSelected;

		/// <summary>
		/// Sets the shown choice without raising the change event.
		/// </summary>
		public void Initlialize(bool firstChoiceSelected)
		{
			_firstChoiceSelected = firstChoiceSelected;
			_firstChoiceObject.SetActive(firstChoiceSelected);
			_secondChoiceObject.SetActive(!firstChoiceSelected);
		}

		private void OnClick()
		{
			Initlialize(!_firstChoiceSelected);
			if (me_onToggleChanged != null)
			{
				me_onToggleChanged(_firstChoiceSelected);
			}
		}
	}
}
