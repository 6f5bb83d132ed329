/*
 * Animates a "Please Wait" label while the component is enabled: every half second one dot is
 * appended, up to three, then the text resets to the bare phrase.
 */
namespace Fenrivel.HUD.IGP.IAP
{
    using UnityEngine;

    public class IAPWaitAnim : MonoBehaviour
    {
        public UILabel m_pleaseWaitLabel;

        private float _duration;

        private readonly string SHOW_TEXT = "Please Wait";

        private void OnEnable()
        {
            _duration = 0;

            m_pleaseWaitLabel.text = SHOW_TEXT;

            gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            _duration += Time.deltaTime;

            if (_duration >= 0.5f)
            {
                // Subtracting rather than zeroing carries over any overshoot, so the dot rhythm
                // does not drift.
                _duration -= 0.5f;

                // "Please Wait..." is 14 characters (11 + 3), so the fourth tick resets it.
                if (m_pleaseWaitLabel.text.Length < SHOW_TEXT.Length + 3)
                {
                    m_pleaseWaitLabel.text += ".";
                }
                else
                {
                    m_pleaseWaitLabel.text = SHOW_TEXT;
                }
            }
        }
    }
}
