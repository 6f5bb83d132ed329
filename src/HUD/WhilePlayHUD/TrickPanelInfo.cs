using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// Names the trick that a trick pattern prefab of the TrickButtonPanel plays.
    /// </summary>
    public class TrickPanelInfo : MonoBehaviour
    {
        public ETrick m_trick;
    }
}
