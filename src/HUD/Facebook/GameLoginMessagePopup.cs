/*
 * A popup with one message label. Setting writes the text, and m_message reads it back from the
 * label.
 */
using UnityEngine;

namespace Fenrivel.HUD.Facebook
{
	public class GameLoginMessagePopup : Popup
	{
		public UILabel			m_messageLabel;
		
		public string		m_message {get{return m_messageLabel.text;}}
		
		public void Setting (string message)
		{
			m_messageLabel.text = message;
		}
	}
}
