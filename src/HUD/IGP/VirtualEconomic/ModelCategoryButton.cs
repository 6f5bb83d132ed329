using System;
using UnityEngine;
using Fenrivel.Customization;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	/// <summary>
	/// Switch between the bike and the rider on the customisation screen: a click swaps the
	/// category and reports it; setting it from code only changes the look.
	/// </summary>
	public class ModelCategoryButton : MonoBehaviour
	{
		[SerializeField] private GameObject _bikeObject;
		[SerializeField] private GameObject _humanoidObject;

		private EModelCategory _currentModelCategory;

		public event Action<EModelCategory> me_onModelCategoryChange;

		public EModelCategory m_currentModelCategory
		{
			get { return _currentModelCategory; }
			set
			{
				_currentModelCategory = value;
				_bikeObject.SetActive(value == EModelCategory.BIKE);
				_humanoidObject.SetActive(value == EModelCategory.HUMANOID);
			}
		}

		private void OnClick()
		{
			m_currentModelCategory = _currentModelCategory == EModelCategory.BIKE ? EModelCategory.HUMANOID : EModelCategory.BIKE;
			if (me_onModelCategoryChange != null)
			{
				me_onModelCategoryChange(_currentModelCategory);
			}
		}
	}
}
