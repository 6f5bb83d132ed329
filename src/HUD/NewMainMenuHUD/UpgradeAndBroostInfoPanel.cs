/*
 * Fills one shared info panel in one of three modes, recorded in m_state: a free boost from
 * watching an ad, a booster, or the next level of an upgrade. Each Set method switches which
 * labels and the price block are visible, then fills localized text, the item sprite and the
 * action button. AddButtonPressedListener attaches callers to that one button, whatever the mode.
 * UpdateWatchAdButton can be called at any time, because it only changes the button while the
 * panel is in the watch-ad mode.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.GameLocalization;
using Fenrivel.Brooster;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class UpgradeAndBroostInfoPanel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _itemName;
        [SerializeField]
        private UILabel _priceLabel;
        [SerializeField]
        private GameObject _priceHUD;
        [SerializeField]
        private UILabel _descUnderItemName;
        [SerializeField]
        private UILabel _descUpper;
        [SerializeField]
        private UILabel _descLower;
        [SerializeField]
        private UILabel _levelLabel;
        [SerializeField]
        private UISprite _nextItemSprite;

        [SerializeField]
        private ButtonCallBack _buttonCallBack;

        /// <summary>
        /// Sprite shown as the item icon in watch-ad mode.
        /// </summary>
        [SerializeField]
        private string _adIconSpriteName;

        [SerializeField]
        private UIButton _uiButton;
        [SerializeField]
        private UILabel _buttonLabel;
        /// <summary>
        /// Label scales: the normal size for usual captions, and the small one for the longer "ad
        /// unavailable" text.
        /// </summary>
        [SerializeField]
        private Vector3 _normalButtonTextSize = new Vector3(48f, 48f, 1f);
        [SerializeField]
        private Vector3 _smallButtonTextSize = new Vector3(32f, 32f, 1f);

        /// <summary>
        /// Set by each Set method, and read by UpdateWatchAdButton to ignore calls outside watch-ad
        /// mode.
        /// </summary>
        public EUpgradeAndBroosterInfoState m_state { get; private set; }

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Subscriptions add up. Nothing here removes them, so each call adds another handler to
        /// the same button.
        /// </summary>
        public void AddButtonPressedListener(System.Action callback)
        {
            _buttonCallBack.m_OnClick += callback;
        }

        /// <summary>
        /// With an ad available, the button reads "WatchAd" at normal size and is enabled.
        /// Otherwise it shows the unavailable text at the small size and is disabled.
        /// </summary>
        public void UpdateWatchAdButton(bool isAdAvailable)
        {
            if (m_state == EUpgradeAndBroosterInfoState.WATCH_AD)
            {
                if (isAdAvailable)
                {
                    this._buttonLabel.text = GameLocalizationManager.GetTranslateText("WatchAd");
                    _buttonLabel.cachedTransform.localScale = _normalButtonTextSize;
                    _uiButton.isEnabled = true;
                }
                else
                {
                    this._buttonLabel.text = GameLocalizationManager.GetTranslateText("WatchAdColonyDisable");
                    _buttonLabel.cachedTransform.localScale = _smallButtonTextSize;
                    _uiButton.isEnabled = false;
                }
            }
        }

        /// <summary>
        /// Hides price, level and the line under the name, and shows both description lines. Then
        /// it sets the button through UpdateWatchAdButton, after m_state is set so that call takes
        /// effect.
        /// </summary>
        public void SetWatchAdInfo(bool isAdAvailable)
        {
            m_state = EUpgradeAndBroosterInfoState.WATCH_AD;
            _priceHUD.SetActive(false);
            _levelLabel.gameObject.SetActive(false);
            _descLower.gameObject.SetActive(true);

            _descUnderItemName.gameObject.SetActive(false);

            _itemName.text = GameLocalizationManager.GetTranslateText("FreeBoost");
            _descUpper.text = GameLocalizationManager.GetTranslateText("FreeBoostDescUp");
            _descLower.text = GameLocalizationManager.GetTranslateText("FreeBoostDescDown");

            _buttonCallBack.gameObject.SetActive(true);
            UpdateWatchAdButton(isAdAvailable);

            _nextItemSprite.spriteName = _adIconSpriteName;
        }

        /// <summary>
        /// REWARD mode hides the price and the button and shows "FreeBoost" under the name. The
        /// other modes show the nut price for the booster's tier and a Use/Unuse button.
        /// </summary>
        public void SetBroosterInfo(BroosterInfo info, EBroostInfoHUDType hudType)
        {
            m_state = EUpgradeAndBroosterInfoState.BROOSTER;

            _levelLabel.gameObject.SetActive(false);

            if (hudType != EBroostInfoHUDType.REWARD)
            {
                _priceHUD.SetActive(true);

                uint price = VirtualEconomicManager.GetNutsPrice(info.m_priceTier);
                // The "#" custom format prints no digits for zero, so a price of 0 leaves the
                // label empty.
                _priceLabel.text = price.ToString("#");

                _descUnderItemName.gameObject.SetActive(false);
            }
            else
            {
                _priceHUD.SetActive(false);

                _descUnderItemName.gameObject.SetActive(true);
                _descUnderItemName.text = GameLocalizationManager.GetTranslateText("FreeBoost");
            }

            _nextItemSprite.spriteName = info.m_iconSpriteName;
            _itemName.text = GameLocalizationManager.GetTranslateText(info.m_broosterName);

            _descUpper.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey1);
            // Only an exactly empty second key hides the lower line. Any other value is translated
            // and shown.
            if (info.m_descriptionKey2 == string.Empty)
            {
                _descLower.gameObject.SetActive(false);
            }
            else
            {
                _descLower.gameObject.SetActive(true);
                _descLower.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey2);
            }

            if (hudType != EBroostInfoHUDType.REWARD)
            {
                _buttonCallBack.gameObject.SetActive(true);
                // Without a label, the button is shown but its caption, scale and enabled state
                // are left as they were.
                if (_buttonLabel != null)
                {
                    string txt = string.Empty;
                    // USE shows "Use" and NOT_USE shows "Unuse". Any other type gets the
                    // translation of an empty key.
                    if (hudType == EBroostInfoHUDType.USE)
                    {
                        txt = "Use";
                    }
                    else if (hudType == EBroostInfoHUDType.NOT_USE)
                    {
                        txt = "Unuse";
                    }
                    else
                    {
                        txt = string.Empty;
                    }

                    _buttonLabel.text = GameLocalizationManager.GetTranslateText(txt);
                    _buttonLabel.cachedTransform.localScale = _normalButtonTextSize;
                    _uiButton.isEnabled = true;
                }
            }
            else
            {
                _buttonCallBack.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// level is the current level. Every value shown is for level + 1, the level the upgrade
        /// would buy.
        /// </summary>
        public void SetUpgradeAndBroosterInfo(UpgradeAndBroostInfo info, int level)
        {
            m_state = EUpgradeAndBroosterInfoState.UPGRADE;
            _levelLabel.gameObject.SetActive(true);
            _descUnderItemName.gameObject.SetActive(false);

            int price = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(level + 1);
            _priceLabel.text = price.ToString("#");

            // Picks the sprite at index level - 1 while level + 1 fits within the array, else the
            // last sprite. With 3 sprites, level 2 gives index 1 and level 3 gives index 2.
            if (level + 1 <= info.m_iconSpriteNames.Length)
            {
                _nextItemSprite.spriteName = info.m_iconSpriteNames[(level - 1)];
            }
            else
            {
                _nextItemSprite.spriteName = info.m_iconSpriteNames[info.m_iconSpriteNames.Length - 1];
            }

            _levelLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), level + 1);

            _itemName.text = GameLocalizationManager.GetTranslateText(info.m_keyItemName);
            // Appends the next level number to the translated name, so "Energy" at level 2 becomes
            // "Energy3".
            _itemName.text += (level + 1);

            _descUpper.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey);



            // EUT_NONE has no case, so the lower description keeps whatever the previous mode left
            // there.
            switch (info.m_upgradeType)
            {
                case UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY:
                    _descLower.gameObject.SetActive(true);
                    _descLower.text = PlayerProgressionInfo.GetExtraHealthFromUpgrade(level + 1).ToString("#");
                    break;
                case UpgradeAndBroostInfo.EUpgradeType.EUT_TRICK_TIME:
                    _descLower.gameObject.SetActive(true);
                    // Trick time shows two decimals. Extra health above uses "#", which prints
                    // nothing for zero.
                    _descLower.text = PlayerProgressionInfo.GetTrickTimeFromUpgrade(level + 1).ToString("F2");
                    break;
                case UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE:
                    _descLower.gameObject.SetActive(false);
                    break;
            }



            _buttonCallBack.gameObject.SetActive(true);
            _buttonLabel.text = GameLocalizationManager.GetTranslateText("Upgrade");
            _buttonLabel.cachedTransform.localScale = _normalButtonTextSize;
            _uiButton.isEnabled = true;
        }
    }
}
