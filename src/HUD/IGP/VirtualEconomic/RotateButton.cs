/*
 * While this button is held, as OnPress reports, Update turns either the bike or the character,
 * chosen by the category button, by m_sensitivity degrees per second; the default of (0, 10, 0)
 * spins the model about Y at 10 degrees a second.
 */
using UnityEngine;
using Fenrivel.Customization;
namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class RotateButton : MonoBehaviour {
		public Transform		m_characterTransform;
		public Transform		m_bikeTransform;
		public Vector3			m_sensitivity = new Vector3(0, 10, 0);

		public ModelCategoryButton	m_modelCategoryButton;
		bool _isPress;
		void Awake() {
			_isPress						= false;
		}
		void OnPress(bool isPress) {
			_isPress					=  isPress;
		}
		void Update() {
			if (_isPress) {
				if (m_modelCategoryButton.m_currentModelCategory == EModelCategory.BIKE) {
					m_bikeTransform.Rotate(Time.deltaTime * m_sensitivity);
				} else if (m_modelCategoryButton.m_currentModelCategory == EModelCategory.HUMANOID) {
					m_characterTransform.Rotate(Time.deltaTime * m_sensitivity);
				}
			} 
		}
		
	}
}
