using UnityEngine;

namespace Fenrivel.HUD {
	/// <summary>
	/// NGUI Button callback. You can use this class to replace 
	/// UIEventListener's Input callback method which is long and tired.
	/// </summary>
	public class ButtonCallBack : MonoBehaviour {
		public delegate void BoolButtonCallBack(bool boolean);
		public delegate void VoidButtonCallBack();
		public System.Action m_OnClick;
		public System.Action m_OnDoubleClick;
		public System.Action<bool> m_OnSelect;
		public System.Action<bool> m_OnHover;
		public System.Action<bool> m_OnPress;
		
		/// <summary>
		/// Describe the behavior for your game widger with given parameter
		/// </summary>
		/// <param name="selected"> True when your cursor is on your widget. </param>
		void OnSelect(bool selected) {
			if (m_OnSelect != null) {
				m_OnSelect(selected);
			}
		}
		
		/// <summary>
		/// Describe the behavior for your game widger with given parameter
		/// </summary>
		/// <param name="isDown"> True when mouse hit your widget. </param>
		void OnPress(bool isDown) {
			if (m_OnPress != null) {
				m_OnPress(isDown);
			}
		}
		
		/// <summary>
		/// Describe the behavior for your game widger
		/// </summary>
		void OnClick() {
			if (m_OnClick != null) {
				m_OnClick();
			}
		}
		
		
		void OnDoubleClick() {
			if (m_OnDoubleClick != null) {
				m_OnDoubleClick();
			}
		}
		
		/// <summary>
		/// Describe the behavior for your game widger with given parameter
		/// </summary>
		/// <param name="isOver"> Trun when cursor is over your widget. </param>
		void OnHover(bool isOver) {
			if (m_OnHover != null) {
				m_OnHover(isOver);
			}
		}
		
		/// <summary>
		/// Drops all subscribers on destroy so handlers on other objects are no longer referenced
		/// from here.
		/// </summary>
		private void OnDestroy() {
			m_OnClick = null;
			m_OnDoubleClick = null;
			m_OnSelect = null;
			m_OnHover = null;
			m_OnPress = null;
		}
	}
}
