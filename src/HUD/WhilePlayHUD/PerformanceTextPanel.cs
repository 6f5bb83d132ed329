/*
 * Flashes one of four rating images. ShowPerformanceText picks the texture for the rating,
 * activates the object, fades it with an alpha tween and shakes it, and the tween's finish
 * callback deactivates the object again. With no textures assigned the component disables itself
 * and each call is ignored.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class PerformanceTextPanel : MonoBehaviour
    {
        public enum EPerformanceTextType
        {
            EPTT_OKAY
            ,EPTT_GOOD
            ,EPTT_GREAT
            ,EPTT_IMPOSSIBLE
        }

        public Texture2D[] m_showedTexture;

        public UITexture m_uiTexture;
        public TweenAlpha m_tweenAlpha;
        public UIShake m_shake;

        private void Start()
        {
            if (m_showedTexture == null || m_showedTexture.Length == 0)
            {
                Debug.LogWarning("Missing text sprite name for performance text.");
                enabled = false;
            }
            else
            {
                enabled = true;
                // Hidden after setup so the object only appears when a rating is shown.
                gameObject.SetActive(false);
                m_tweenAlpha.onFinished = OnFinishAnimation;
            }
        }

        public void ShowPerformanceText(EPerformanceTextType performance)
        {
            if (!enabled)
            {
                return;
            }

            // Ratings map to indices 0 to 3 in declaration order, so m_showedTexture needs four
            // entries for every rating to work; EPTT_GREAT, for example, reads entry 2.
            int textIdx = 0;
            switch (performance)
            {
                case EPerformanceTextType.EPTT_OKAY:
                    textIdx = 0;
                    break;
                case EPerformanceTextType.EPTT_GOOD:
                    textIdx = 1;
                    break;
                case EPerformanceTextType.EPTT_GREAT:
                    textIdx = 2;
                    break;
                case EPerformanceTextType.EPTT_IMPOSSIBLE:
                    textIdx = 3;
                    break;
            }

            gameObject.SetActive(true);
            Texture2D texture = m_showedTexture[textIdx];
            m_uiTexture.mainTexture = texture;
            // Resizes the widget to the new texture's pixel size, so each image shows at its own
            // size.
            m_uiTexture.MakePixelPerfect();

            // Resetting first restarts the fade from the beginning even while an earlier fade is
            // still running.
            m_tweenAlpha.Reset();
            m_tweenAlpha.Play(true);

            m_shake.Shake();
        }

        void OnFinishAnimation(UITweener tweener)
        {
            gameObject.SetActive(false);
        }
    }
}
