/*
 * Toggles a buttons panel between an opened and a closed spot each time a press is released,
 * turning an arrow to match; Awake starts the panel opened.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	public class CloseOpenButton : MonoBehaviour
	{
		public GameObject	m_openedPosition;
		public GameObject	m_closedPosition;
		public GameObject	m_buttonsPanel;
		public Transform	m_arrowTransform;
		
		private bool _atOpenedPostion;

		/// <summary>
		/// This readonly angle has no initializer, so it is 0: the closed arrow gets z rotation 0
		/// and the opened one 180.
		/// </summary>
		private readonly float CLOSED_ROTATION;
		private readonly float OPENED_ROTATION = 180;
		
		private void Awake()
		{
			m_buttonsPanel.transform.position = m_openedPosition.transform.position;
			_atOpenedPostion = true;
		}
		
		private void closePanel()
		{
			m_arrowTransform.eulerAngles = new Vector3(0f, 0f, CLOSED_ROTATION);
			_atOpenedPostion		   = false;
			m_buttonsPanel.gameObject.transform.position = m_closedPosition.transform.position;
		}
		
		private void openPanel()
		{
			m_arrowTransform.eulerAngles = new Vector3(0f, 0f, OPENED_ROTATION);
			_atOpenedPostion		   	 = true;
			m_buttonsPanel.gameObject.transform.position = m_openedPosition.transform.position;
		}
		
		private void OnPress(bool isPressed)
		{
			// Acts on release only, so a single tap flips the panel once.
			if( !isPressed )
				{
					if(_atOpenedPostion)
						closePanel();
					else
						openPanel();
				}
		}
		
	}
}
