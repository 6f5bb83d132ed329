using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// The friend's picture over the ghost rider; without one it shows the default picture.
    /// </summary>
    public class AutoPlayerPicture : MonoBehaviour
    {
        [SerializeField]
        private UITexture _picture;
        [SerializeField]
        private Texture _defaultTexture;

        public void SetProfileTexture(Texture texture)
        {
            _picture.mainTexture = texture != null ? texture : _defaultTexture;
        }
    }
}
