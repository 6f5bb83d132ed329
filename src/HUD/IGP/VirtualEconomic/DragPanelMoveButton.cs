/*
 * A hold-to-scroll arrow for a draggable panel. While it is pressed, it scrolls the panel each
 * frame by a signed sensitivity, and it fades out and disables itself near the end it scrolls
 * toward. Positive sensitivity hides it when the normalized position drops below the border, and
 * negative sensitivity hides it when the position rises above one minus the border. If the panel
 * can move in neither direction, the button is disabled and faded.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	[RequireComponent(typeof(UIImageButton))]
	public class DragPanelMoveButton : MonoBehaviour
	{
		public UIDraggablePanel m_uiDragablePanel;
		public float			m_sensitivity;
		public float			m_relativePanelBorder = 0.2f; 

		private UIImageButton 	_uiImageButton;
		private bool			_isDown;

		private void Start()
		{
			_uiImageButton = GetComponent(typeof(UIImageButton)) as UIImageButton;
			
			// Keeps the scroll step in Update from dividing by zero.
			if(m_uiDragablePanel.scrollWheelFactor == 0)
				m_uiDragablePanel.scrollWheelFactor = 1;
		}
		
		private void OnPress(bool isDown)
		{
			_isDown = isDown;
		}
		
		private void Update()
		{
			bool movingHorizontal = UIDraggablePanelHelper.CanPanelMoveHorizontal(m_uiDragablePanel);
			bool movingVertical   = UIDraggablePanelHelper.CanPanelMoveVertical(m_uiDragablePanel);

			if(movingHorizontal || movingVertical)
			{
				if(_isDown && (m_sensitivity != 0) && _uiImageButton.isEnabled)
				{
					// The per-frame step is sensitivity divided by scrollWheelFactor, times the
					// frame time. For example, a sensitivity of 2 with a factor of 1 at 0.02
					// seconds scrolls by 0.04.
					m_uiDragablePanel.Scroll(m_sensitivity / m_uiDragablePanel.scrollWheelFactor * Time.deltaTime);
				}
				float panelNormalPos = 0;

				if(movingHorizontal)
				{
					// The horizontal position is inverted before the same border checks are
					// applied.
					panelNormalPos = 1 - UIDraggablePanelHelper.GetNormalizePosX(m_uiDragablePanel);
				}
				else if(movingVertical)
				{
					panelNormalPos = UIDraggablePanelHelper.GetNormalizePosY(m_uiDragablePanel);
				}

				if(m_sensitivity > 0)
				{
					if(_uiImageButton.isEnabled && panelNormalPos < m_relativePanelBorder)
					{
						TweenAlpha.Begin(this.gameObject, 0.25f, 0f);
						_uiImageButton.isEnabled = false;
						// Releasing the held state stops a hidden button from continuing to
						// scroll.
						_isDown = false;
					}
					else if(!_uiImageButton.isEnabled && panelNormalPos >= m_relativePanelBorder)
					{
						TweenAlpha.Begin(this.gameObject, 0.25f, 1f);
						_uiImageButton.isEnabled = true;
					}
				}
				else if(m_sensitivity < 0)
				{
					if(_uiImageButton.isEnabled && panelNormalPos > 1 - m_relativePanelBorder)
					{
						TweenAlpha.Begin(this.gameObject, 0.25f, 0f);
						_uiImageButton.isEnabled = false;
						_isDown = false;
					}
					else if(!_uiImageButton.isEnabled && panelNormalPos <= 1 - m_relativePanelBorder)
					{
						TweenAlpha.Begin(this.gameObject, 0.25f, 1f);
						_uiImageButton.isEnabled = true;
					}
				}
			}
			else if(_uiImageButton.isEnabled)
			{
				_uiImageButton.isEnabled = false;
				TweenAlpha.Begin(this.gameObject, 0.25f, 0f);
			}
			
		}
	}
}
