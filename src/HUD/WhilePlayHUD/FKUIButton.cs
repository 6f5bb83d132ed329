using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// A button that remembers whether it is held, from NGUI's OnPress messages.
    /// </summary>
    public class FKUIButton : MonoBehaviour
    {
        public bool m_pressed { get; private set; }

        public void OnPress(bool isPressed)
        {
            m_pressed = isPressed;
        }
    }
}
