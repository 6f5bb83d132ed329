using System;
using UnityEngine;
using Fenrivel.Customization;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	/// <summary>
	/// Rider gender switch: its knob is dragged left for male or right for female, or a click swaps
	/// the gender. Changes made by the player are reported through me_onModelGenderChange.
	/// </summary>
	public class GenderDragButton : MonoBehaviour
	{
		[SerializeField] private Transform _knob;
		[SerializeField] private float _knobOffset = 50f;

		private EModelGender _currentModelGender;

		public event Action<EModelGender> me_onModelGenderChange;

		public EModelGender m_currentModelGender
		{
			get { return _currentModelGender; }
			set
			{
				_currentModelGender = value;
				_knob.localPosition = new Vector3(value == EModelGender.FEMALE ? _knobOffset : -_knobOffset, 0f, _knob.localPosition.z);
			}
		}

		public void Initialize(EModelGender modelGender)
		{
			m_currentModelGender = modelGender;
		}

		private void OnDrag(Vector2 delta)
		{
			if (delta.x != 0f)
			{
				ChangeGender(delta.x > 0f ? EModelGender.FEMALE : EModelGender.MALE);
			}
		}

		private void OnClick()
		{
			ChangeGender(_currentModelGender == EModelGender.MALE ? EModelGender.FEMALE : EModelGender.MALE);
		}

		private void ChangeGender(EModelGender modelGender)
		{
			if (modelGender != _currentModelGender)
			{
				m_currentModelGender = modelGender;
				if (me_onModelGenderChange != null)
				{
					me_onModelGenderChange(modelGender);
				}
			}
		}
	}
}
