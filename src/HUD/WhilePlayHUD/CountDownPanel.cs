using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// Counts whole seconds down on a label in real time, so it also runs while the game is paused,
    /// then shows the finish sprite ("go") for a moment when m_showFinishCountDownSprite is set.
    /// StartCountDown sets that flag again.
    /// </summary>
    public class CountDownPanel : MonoBehaviour
    {
        public UILabel m_countLabel;
        public GameObject m_finishSprite;
        public float m_finishSpriteDuration = 1.0f;

        private float _endTime;

        public bool m_showFinishCountDownSprite { get; set; }

        public void StartCountDown(float countDownTime)
        {
            _endTime = Time.realtimeSinceStartup + countDownTime;
            m_showFinishCountDownSprite = true;
            gameObject.SetActive(true);
            Update();
        }

        public bool IsCountDownFinished()
        {
            return Time.realtimeSinceStartup >= _endTime;
        }

        private void Update()
        {
            float timeLeft = _endTime - Time.realtimeSinceStartup;
            m_countLabel.gameObject.SetActive(timeLeft > 0f);
            m_countLabel.text = Mathf.CeilToInt(timeLeft).ToString();
            m_finishSprite.SetActive(timeLeft <= 0f && m_showFinishCountDownSprite);
            if (timeLeft <= -m_finishSpriteDuration || (timeLeft <= 0f && !m_showFinishCountDownSprite))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
