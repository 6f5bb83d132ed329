/*
 * A popup that shows the run's score, XP, coins, name and rank over a scaling model, then shares a
 * screenshot of the screen. When the show tween finishes, BragToFacebook waits, captures the
 * screen and opens the native share sheet. It also starts a flash with a shutter sound, which
 * hides the popup two seconds later; a share result also hides it. When a hide tween finishes, the
 * model and flash are reset to hidden.
 */
using UnityEngine;
using System.Collections;
using Fenrivel.Facebook;
using VoxelBusters.NativePlugins;
using Fenrivel.Factory;
using VoxelBusters.NativePlugins.Sharing;
using Fenrivel.Audios;


namespace Fenrivel.HUD.NewSummaryScoreHUD
{
    public class BragPopup : Popup
    {
        [SerializeField]
        private UITexture _profilePicture;

        [SerializeField]
        private UILabel _scoreNumberLabel;
        [SerializeField]
        private UILabel _xpNumberLabel;
        [SerializeField]
        private UILabel _coinNumberLabel;

        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _rankNumberLabel;
        [SerializeField]
        private UILabel _rankOrderLabel;

        [SerializeField]
        private TweenScale _modelTween;
        [SerializeField]
        private TweenAlpha _flashTween;
        [SerializeField]
        private int _nameLength = 12;
        [SerializeField]
        private float _delayAfterShow = 1.0f;
        private FacebookManager _fbManager;

        protected override void Start()
        {
            base.Start();
        }


        /// <summary>
        /// The model and flash start inactive, with the model at zero scale, so nothing shows until
        /// Show plays the tween.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            _modelTween.scale = Vector3.zero;
            _modelTween.enabled = false;
            _modelTween.gameObject.SetActive(false);
            _flashTween.gameObject.SetActive(false);
        }

        public void Setting(FacebookManager fbManager, Texture2D profilePicture, int score, int xp, int coin, int rank, string name)
        {
            _profilePicture.mainTexture = profilePicture;
            // "#,0" groups thousands, e.g. 1234567 becomes 1,234,567 with the current culture's
            // separator.
            _scoreNumberLabel.text = score.ToString("#,0");
            _xpNumberLabel.text = xp.ToString("#,0");
            _coinNumberLabel.text = coin.ToString("#,0");

            string nameString;
            if (name.Length > _nameLength)
            {
                nameString = name.Substring(0, _nameLength) + "...";
            }
            else
            {
                nameString = name;
            }

            _nameLabel.text = nameString;
            _rankNumberLabel.text = rank.ToString();

            // Ordinal rules: 11 to 13 in the last two digits give "th"; otherwise the last digit
            // picks "st", "nd" or "rd".
            int rankTens = rank % 10;
            int rankHundreds = rank % 100;
            if(rankHundreds >= 11 && rankHundreds <= 13)
            {
                _rankOrderLabel.text = "th";
            }
            else if(rankTens == 1)
            {
                _rankOrderLabel.text = "st";
            }
            else if(rankTens == 2)
            {
                _rankOrderLabel.text = "nd";
            }
            else if(rankTens == 3)
            {
                _rankOrderLabel.text = "rd";
            }
            else
            {
                _rankOrderLabel.text = "th";
            }
            _fbManager = fbManager;
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            // m_show tells whether the finished tween was the show or the hide, so sharing only
            // starts once the popup is fully open.
            if (m_show)
            {
                StartCoroutine(BragToFacebook());
            }
            else
            {
                _modelTween.scale = Vector3.zero;
                _modelTween.enabled = false;
                _modelTween.gameObject.SetActive(false);
                _flashTween.gameObject.SetActive(false);
            }
        }

        public override void Show()
        {
            _modelTween.gameObject.SetActive(true);
            // Reset rewinds the tween so every Show plays from the start, with the popup's own
            // duration.
            _modelTween.Reset();
            _modelTween.duration = m_tweenDuration;
            _modelTween.Play(true);
            base.Show();
        }

        public override void Hide(bool isScaleToZeroImmediately)
        {
            if (isScaleToZeroImmediately)
            {
                _modelTween.scale = Vector3.zero;
                _modelTween.gameObject.SetActive(false);
            }
            else
            {
                _modelTween.Play(false);
            }
            base.Hide(isScaleToZeroImmediately);
        }

        IEnumerator BragToFacebook()
        {
            yield return new WaitForSeconds(_delayAfterShow);
            // ReadPixels reads the current frame buffer, so the capture waits until rendering of
            // the frame is complete.
            yield return new WaitForEndOfFrame();
            //Capture and Take screenshot
            int width                   = Screen.width;
            int height                  = Screen.height;
            // A full-screen RGB24 texture without mipmaps. Apply uploads the read pixels before
            // the image is attached.
            Texture2D screenShot        = new Texture2D(width, height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenShot.Apply();

            SocialShareSheet shareSheet = new SocialShareSheet();
            shareSheet.AttachImage(screenShot);
            shareSheet.Text = string.Format("I just score {0}. Can you beat mine?", _scoreNumberLabel.text);
            shareSheet.ExcludedShareOptions = null;
            NPBinding.UI.SetPopoverPoint(new Vector2(0.0f, 0.0f));
            // The callback hides the popup with its reverse animation once the sheet reports any
            // result.
            NPBinding.Sharing.ShowView(shareSheet, (eShareResult result) =>
            { 
                Debug.Log("Share Result = " + result);
                Hide(false);
                return;
            });

           

            // The flash starts right after the sheet is requested, without waiting for the share
            // result.
            StartCoroutine(DoingFlash());
        }

        IEnumerator ShowPopup(string localizeKey,float delay)
        {
            // With a delay of zero or less, the message popup opens without waiting.
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            pm_popUpManager.ShowPopup(typeof(MessagePopUp), localizeKey);            
        }


        IEnumerator DoingFlash()
        {
            _flashTween.gameObject.SetActive(true);
            _flashTween.Reset();
            _flashTween.Play(true);
            // The shutter sound needs an object named UIAudioManager in the scene; the flash runs
            // either way.
            GameObject uiAudioManagerGO = GameObject.Find("UIAudioManager");
            if (uiAudioManagerGO != null)
            {
                UIAudioManager ui = uiAudioManagerGO.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                ui.PlayUISound(UIAudioManager.ESoundType.EST_SHUTTER);
            }
            yield return new WaitForSeconds(2);
            Hide(true);
        }
    }
}
